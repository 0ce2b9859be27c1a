using UnityEngine;

/// <summary>
/// An element of a SlideList; its size comes from its BoundsObject.
/// </summary>
public class ListElement : MonoBehaviour
{
	public SlideList slideList;

	public BoundsObject boundsObject;

	public Vector2 Size
	{
		get
		{
			if (boundsObject == null)
			{
				boundsObject = GetComponentInChildren<BoundsObject>();
			}
			if (boundsObject == null)
			{
				return Vector2.zero;
			}
			Vector3 size = boundsObject.Bounds.size;
			return new Vector2(size.x, size.y);
		}
	}
}
