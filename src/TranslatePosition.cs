using UnityEngine;

/// <summary>
/// Keeps a GUI object over a world target: the target (plus an offset that depends on the camera
/// view) is projected by the world camera and placed at the same screen point in front of the GUI
/// camera. Behind the world camera the object is hidden.
/// </summary>
public class TranslatePosition : MonoBehaviour
{
	public Camera guiCam;
	public Camera worldCam;
	public Transform worldTarget;
	public Vector3 targetOffsetCabCam;
	public Vector3 targetOffsetOutsideCam;
	public bool scaleWithDistance;
	public float guiCamDepthOffset;
	public float referenceDistance = 20.0f;

	private Vector3 startScale;

	private void Awake()
	{
		startScale = transform.localScale;
	}

	private void LateUpdate()
	{
		if (guiCam == null || worldCam == null || worldTarget == null)
		{
			return;
		}

		Vector3 offset = targetOffsetOutsideCam;
		if (ParkingGame.Cameras.CameraSettingsManager.Instance != null && ParkingGame.Cameras.CameraSettingsManager.Instance.CurrentCamType == ParkingGame.Cameras.CameraType.Cabin)
		{
			offset = targetOffsetCabCam;
		}

		Vector3 screenPoint = worldCam.WorldToScreenPoint(worldTarget.position + offset);
		bool visible = screenPoint.z > 0.0f;
		SetRenderersVisible(visible);
		if (!visible)
		{
			return;
		}

		float distance = screenPoint.z;
		screenPoint.z = guiCamDepthOffset;
		transform.position = guiCam.ScreenToWorldPoint(screenPoint);

		if (scaleWithDistance)
		{
			// Twice as far as the reference distance shows the object at half its size.
			transform.localScale = startScale * Mathf.Clamp(referenceDistance / Mathf.Max(distance, 0.01f), 0.25f, 2.0f);
		}
	}

	private void SetRenderersVisible(bool visible)
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			if (renderer.enabled != visible)
			{
				renderer.enabled = visible;
			}
		}
	}
}
