/*
 * Flips the outside car camera between Back and Front according to the vehicle's DrivingDirection.
 * It acts only while the car camera is already at one of those two positions.
 */
using UnityEngine;

namespace ParkingGame.Cameras
{
    public class VehicleAutomaticCamera : MonoBehaviour
    {
        private Vehicle vehicle;

        private float switchBuffer = 1.1f;

        void Awake()
        {
            vehicle = GetComponent<Vehicle>();
        }

        public void Update()
        {
            if (vehicle != null
                && CameraSettingsManager.Instance.CurrentCamType == CameraType.Car
                && (CameraSettingsManager.Instance.CurrentCameraPosition == RelativeCameraPosition.Back
                    || CameraSettingsManager.Instance.CurrentCameraPosition == RelativeCameraPosition.Front))
            {
                // DrivingDirection values between -1.1 and 1.1 keep the current position, so small
                // readings never toggle the view. A value of 1.5 picks Back, and -1.5 picks Front.
                if (vehicle.DrivingDirection > switchBuffer && CameraSettingsManager.Instance.CurrentCameraPosition != RelativeCameraPosition.Back)
                {
                    CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
                }
                else if (vehicle.DrivingDirection < -switchBuffer && CameraSettingsManager.Instance.CurrentCameraPosition != RelativeCameraPosition.Front)
                {
                    CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Front);
                }
            }
        }
    }
}
