/*
 * Shows or hides this object as the camera settings manager switches camera types.
 */
using ParkingGame.Cameras;
using UnityEngine;
using CameraType = ParkingGame.Cameras.CameraType;


public class DisableInCabin : MonoBehaviour
{
	private void Awake()
	{
		if (CameraSettingsManager.Instance != null)
		{
            CameraSettingsManager.Instance.cameraTypeChange += SetState;
        }
	}

	private void OnDestroy()
	{
		if (CameraSettingsManager.Instance != null)
		{
			CameraSettingsManager.Instance.cameraTypeChange -= SetState;
		}
	}

	private void SetState(CameraType cameraType)
	{
		// The subscription survives deactivation, so leaving the cabin view reactivates the
		// object.
		gameObject.SetActive(cameraType != CameraType.Cabin);
	}
}
