/*
 * Resizes a BoxCollider to span the placement camera's visible area, less a margin on each side,
 * on the chosen axes. If the camera is not ready at Start, it waits for one CameraLoaded event and
 * then unsubscribes.
 */
using ParkingGame;
using UnityEngine;

public class StretchBoxColliderToScreen : MonoBehaviour 
{
	public bool                         axisX = true;
	public bool                         axisY = true;
	public BoxCollider                  boxCollider;
	public Vector2                      margin;     // measured in world units

	public bool                         update;

	private void Start() {
		if (boxCollider == null) {
			boxCollider = GetComponent<BoxCollider>();
		}

		if (PlacementManager.Instance.Cam != null) {
			SetBorderSizeToScreen();
		}
		else {
			PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
		}
	}

	private void OnDestroy() {
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}

	private void HandleCameraLoaded() {
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		SetBorderSizeToScreen();
	}

	public void SetBorderSizeToScreen() {
		Camera cam         = PlacementManager.Instance.Cam;

		var    screenWidth = Util.ScreenWorldWidth(cam);
		// The visible height of an orthographic camera is twice orthographicSize; the margin is
		// taken from both sides, so height 10 with margin.y 0.5 gives 9.
		var    screenHeigh = cam.orthographicSize * 2;
		var    colliderSize = (Vector2)boxCollider.size;
		
		if (axisX) {
			colliderSize.x = screenWidth - margin.x * 2;
		}

		if (axisY) {
			colliderSize.y = screenHeigh - margin.y * 2;
		}

		boxCollider.size = colliderSize;
	}
}
