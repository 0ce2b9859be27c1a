// Stand-in for the Unity engine: the UI rect transform, and turning a screen point into a point on a rect's plane.
// The maths uses the GameObject's transform, which holds the object's position here.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Transform t = rect.gameObject.transform;
			localPoint = Vector2.zero;
			if (cam == null)
			{
				localPoint = t.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, t.position.z));
				return true;
			}
			Vector3 near = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
			Vector3 far = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.farClipPlane));
			Vector3 normal = t.forward, direction = far - near;
			float facing = Vector3.Dot(normal, direction);
			if (Mathf.Abs(facing) < 1e-9f) return false;
			float along = Vector3.Dot(normal, t.position - near) / facing;
			if (along < 0f) return false;
			localPoint = t.InverseTransformPoint(near + direction * along);
			return true;
		}
	}
}
