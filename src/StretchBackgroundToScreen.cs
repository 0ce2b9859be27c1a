/*
 * Scales a background to the screen's world width when the camera view is wider than an aspect
 * threshold. The scaling runs at Start if PlacementManager already has a camera, otherwise once
 * when CameraLoaded fires.
 */
using UnityEngine;

public class StretchBackgroundToScreen : MonoBehaviour 
{
	float screenWorldWidth;
	float screenWorldHalfHeight;
	float aspectThreshold = 3.55f;
	Vector3 realSize;
	Camera cam;
	
	void Start() 
	{
		cam = PlacementManager.Instance.Cam;
		if (cam != null)
		{
			screenWorldWidth = ParkingGame.Util.ScreenWorldWidth(cam);
			screenWorldHalfHeight = cam.orthographicSize;
		}
		// The bounds are captured once, before this script rescales anything, and serve as the
		// divisor for the scale.
		realSize = gameObject.GetComponent<Renderer>().bounds.size;

		if (PlacementManager.Instance.Cam != null) 
		{
				SetBackgroundSizeToScreen();
		} 
		else 
		{
				PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
		}
	}

	void OnDestroy() 
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}

	void HandleCameraLoaded() 
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		SetBackgroundSizeToScreen();
	}

	public void SetBackgroundSizeToScreen()
	{
		cam = PlacementManager.Instance.Cam;
		screenWorldWidth = ParkingGame.Util.ScreenWorldWidth(cam);
		screenWorldHalfHeight = cam.orthographicSize;
		// The check compares width to half the height, so 3.55 means a width/height ratio above
		// 1.775. E.g. half height 5 and width 20 give 4, so x and y scale to 20/realSize.x.
		// Narrower screens keep their current scale.
		if (screenWorldWidth/screenWorldHalfHeight > aspectThreshold)
		{
			float scale = screenWorldWidth/realSize.x;
			Vector3 v = new Vector3(scale, scale, 1);
			transform.localScale = v;
		}
	}
}
