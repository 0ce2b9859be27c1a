using ParkingGame;
using UnityEngine;

public class StretchScaleToScreen : MonoBehaviour  
{
	public bool axisX = true;
	public bool axisY = true;
	public Vector2 margin;
	public bool update = false;

	void Start()
	{
		if(PlacementManager.Instance.Cam != null)
		{
			this.SetScaleSizeToScreen();
		}
		else
		{
			PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
		}
	}

	void OnDestroy() {
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}

	void HandleCameraLoaded() {
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		this.SetScaleSizeToScreen();
	}

	public void SetScaleSizeToScreen()
	{
		#if UNITY_EDITOR
		#else
		Camera cam = PlacementManager.Instance.Cam;
		float screenWorldWidth = cam.ScreenWorldWidth();
		float screenWorldHeight = cam.orthographicSize * 2f;

		Vector3 size = this.GetComponent<Renderer>().bounds.size;

		for (int i = 0; i < 3; i++) {
			if (this.transform.localScale[i] != 0) {
				size[i] = size[i] / this.transform.localScale[i];
			} else {
				size[i] = 0;
			}
		}

		Vector3 localScale = this.transform.localScale;
		if (this.axisX) {
			localScale.x = (screenWorldWidth - (this.margin.x * 2f)) / size.x;
		}

		if (this.axisY) {
			localScale.y = (screenWorldHeight - (this.margin.y * 2f)) / size.y;
		}
		this.transform.localScale = localScale;
		#endif
	}
}
