using UnityEngine;

/// <summary>
/// Marker shown for a waypoint or parking area. Size scales the body, Visibility fades the
/// renderers and Enabled shows or hides them; the object itself stays active.
/// </summary>
public class WaypointVisual : MonoBehaviour
{
	public Transform body;

	private Vector3 size = Vector3.one;
	private float visibility = 1.0f;
	private bool visualEnabled = true;

	public Vector3 Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
			if (body != null)
			{
				body.localScale = size;
			}
		}
	}

	public Vector3 Position
	{
		get
		{
			return transform.position;
		}
		set
		{
			transform.position = value;
		}
	}

	public float Visibility
	{
		get
		{
			return visibility;
		}
		set
		{
			visibility = Mathf.Clamp01(value);
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
			{
				Color color = renderer.material.color;
				color.a = visibility;
				renderer.material.color = color;
			}
		}
	}

	public virtual bool Enabled
	{
		get
		{
			return visualEnabled;
		}
		set
		{
			visualEnabled = value;
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
			{
				renderer.enabled = visualEnabled;
			}
		}
	}
}
