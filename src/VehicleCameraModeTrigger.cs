/*
 * Switches the car camera to cameraModeInside while a vehicle is inside any of these triggers, and
 * restores the earlier mode when the last one is left. A static counter shared by all instances
 * tracks how many triggers are occupied. The mode in use at the first entry is saved in a static
 * default.
 */
using UnityEngine;

using ParkingGame.Cameras;

public class VehicleCameraModeTrigger : VehicleActionTrigger
{
	public CarCameras.CameraMode cameraModeInside = CarCameras.CameraMode.TargetRelative;
	/// <summary>
	/// -1 marks that no default camera mode has been captured yet.
	/// </summary>
	private static CarCameras.CameraMode cameraModeDefault = (CarCameras.CameraMode)(-1);
	private static int activeTriggersCount = 0;
	private bool isActive = false;

	protected override void VehicleEnteredTrigger(Collider collider)
	{
		if (CameraSettingsManager.Instance != null && CameraSettingsManager.Instance.CarCamera != null)
		{
			// Captured only at an entry when no trigger is active; it is never reset to -1, so the
			// first captured mode stays the default.
			if (cameraModeDefault == (CarCameras.CameraMode)(-1) && activeTriggersCount == 0)
			{
				cameraModeDefault = CameraSettingsManager.Instance.CarCamera.cameraMode;
			}
			CameraSettingsManager.Instance.CarCamera.cameraMode = cameraModeInside;
			activeTriggersCount++;
			isActive = true;
		}
	}

	protected override void VehicleExitedTrigger(Collider collider)
	{
		if (CameraSettingsManager.Instance != null && CameraSettingsManager.Instance.CarCamera != null)
		{
			activeTriggersCount--;
			// With overlapping triggers, entering A then B sets B's mode. Leaving A keeps B's mode
			// (count 1), and leaving B restores the default.
			if (activeTriggersCount == 0) CameraSettingsManager.Instance.CarCamera.cameraMode = cameraModeDefault;
			isActive = false;
		}
	}

	protected override void ResetTriggerState()
	{
		// Removes this trigger's share of the shared count without restoring the camera mode.
		if (isActive) activeTriggersCount--;
		isActive = false;
	}
}
