using UnityEngine;

/// <summary>
/// A virtual pad that appears where a touch begins inside touchArea (normalised screen rect). While that finger
/// stays down, Axes is its offset from the start point in units of radius pixels, clamped to the unit circle.
/// </summary>
public class DynamicDpad : MonoBehaviour {

	public Camera touchCamera;
	public Rect touchArea = new Rect(0f, 0f, 1f, 1f);
	public float radius = 60f;

	private int fingerId = -1;
	private Vector2 origin;
	private Vector2 current;

	public Vector2 Axes { get; private set; }

	public bool HasTouch { get { return fingerId != -1; } }

	public bool HasNonZeroInput { get { return Axes != Vector2.zero; } }

	void Update() {
		Touch[] touches = Input.touches;
		bool found = false;
		foreach (Touch touch in touches) {
			if (fingerId == -1 && touch.phase == TouchPhase.Began && InArea(touch.position)) {
				fingerId = touch.fingerId;
				origin = touch.position;
			}
			if (touch.fingerId != fingerId) {
				continue;
			}
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				break;
			}
			current = touch.position;
			found = true;
		}
		if (!found) {
			fingerId = -1;
			Axes = Vector2.zero;
			return;
		}
		Vector2 offset = (current - origin) / radius;
		Axes = offset.magnitude > 1f ? offset.normalized : offset;
	}

	private bool InArea(Vector2 screenPosition) {
		return touchArea.Contains(new Vector2(screenPosition.x / Screen.width, screenPosition.y / Screen.height));
	}

	public Vector3 GetWorld(float z) {
		return ToWorld(origin, z);
	}

	public Vector3 GetKnobWorld(float z) {
		return ToWorld(origin + Axes * radius, z);
	}

	private Vector3 ToWorld(Vector2 screenPosition, float z) {
		Camera cam = touchCamera != null ? touchCamera : Camera.main;
		Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
		world.z = z;
		return world;
	}
}
