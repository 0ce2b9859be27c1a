/*
 * Shows this game object for every camera type except the cabin camera, following the camera
 * settings manager's change event.
 */
using ParkingGame.Cameras;
using UnityEngine;
using CameraType = ParkingGame.Cameras.CameraType;

public class HideElementInCabin : MonoBehaviour
{
    void Awake() {
        if(CameraSettingsManager.Instance != null) {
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
        // The handler stays subscribed while the object is inactive, so a later switch away from
        // the cabin shows it again.
        gameObject.SetActive(cameraType != CameraType.Cabin);
    }
}
