// Stand-in for the Android-native plugin: the screen rectangle, in pixels, of an object's renderer bounds as seen by the main camera.
using UnityEngine;

public static class PreviewScreenUtil
{
	/// <summary>
	/// An empty rectangle where the object has no renderer or there is no main camera.
	/// </summary>
	public static Rect getObjectBounds(GameObject obj)
	{
		Renderer renderer = obj != null ? obj.GetComponent<Renderer>() : null;
		Camera camera = Camera.main;
		if (renderer == null || camera == null)
		{
			return new Rect();
		}
		Bounds bounds = renderer.bounds;
		Vector3 min = camera.WorldToScreenPoint(bounds.min);
		Vector3 max = camera.WorldToScreenPoint(bounds.max);
		float xMin = Mathf.Min(min.x, max.x);
		float yMin = Mathf.Min(min.y, max.y);
		return new Rect(xMin, yMin, Mathf.Max(min.x, max.x) - xMin, Mathf.Max(min.y, max.y) - yMin);
	}
}
