/*
 * Sets the BoxCollider's width and/or height to the camera's full world width and height, as
 * chosen by axisX and axisY. It does this at Start if PlacementManager has a camera, otherwise
 * once when CameraLoaded fires.
 */
using UnityEngine;

public class StretchColliderToScreen : MonoBehaviour 
{
	public Vector2 margin;
	public bool axisX = true;
	public bool axisY = true;
	void Start() 
	{
		if (PlacementManager.Instance.Cam != null) 
		{
				SetScaleSizeToScreen();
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
		// Unsubscribing here limits the resize to one time; the later removal in OnDestroy does
		// nothing because the handler is already gone.
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		SetScaleSizeToScreen();
	}

    public void SetScaleSizeToScreen()
    {
        Camera cam = PlacementManager.Instance.Cam;
        float screenWorldWidth = ParkingGame.Util.ScreenWorldWidth(cam);
        float screenWorldHeigth = cam.orthographicSize * 2f;
        BoxCollider col = GetComponent<BoxCollider>();
        // Starts from the current size, so z and any axis left disabled keep their values.
        Vector3 v = col.size;

        if (axisX)
        {
            v.x = screenWorldWidth;
        }

        if (axisY)
        {
            // Sets height to the full screen height in world units.
            v.y = screenWorldHeigth;
        }

        col.size = v;
    }
}
