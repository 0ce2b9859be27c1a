/*
 * Copies the car camera's world rotation onto this transform each frame, and does nothing while
 * the manager or the camera is missing.
 */
using ParkingGame.Cameras;
using UnityEngine;

public class RotateAsCamera : MonoBehaviour
{
    private void Update()
    {
        if (CameraSettingsManager.Instance != null && CameraSettingsManager.Instance.CarCamera != null)
        {
            transform.rotation = CameraSettingsManager.Instance.CarCamera.transform.rotation;
        }
    }
}
