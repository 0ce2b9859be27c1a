/*
 * Makes this object follow the active camera's heading lazily. It stays put until the angle
 * between its forward and the camera's forward exceeds startRotationAngle, then eases toward the
 * camera rotation each frame until nearly aligned. The cabin or car camera is chosen by the
 * current camera type. Level loads and camera position changes snap it straight to the camera
 * rotation.
 */
using ParkingGame.Gameplay;

using UnityEngine;

namespace ParkingGame.Cameras
{
    public class SmartRotateToCamera : MonoBehaviour
    {
        public float startRotationAngle = 20;
        public float rotationDampening = 5;

        private float lastAngle;
        private float currentAngle;
        private float lastTime;

        private bool isRotating;

        private Vector3 forwardCam;
        private Vector3 targetRotation;

        private Vector3 CameraForward
        {
            get
            {
                if (CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)
                    return CameraSettingsManager.Instance.CabCamera.transform.forward;
                else
                    return CameraSettingsManager.Instance.CarCamera.transform.forward;
            }
        }

        private Vector3 CameraEulerAngle
        {
            get
            {
                if (CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)
                    return CameraSettingsManager.Instance.CabCamera.transform.rotation.eulerAngles;
                else
                    return CameraSettingsManager.Instance.CarCamera.transform.rotation.eulerAngles;
            }
        }

        private void Awake()
        {
            // CameraSettingsManager.Instance is dereferenced without a check here, so it must
            // exist by this Awake.
            CameraSettingsManager.Instance.CameraPositionChanged += HandleCameraPositionChanged;
            GameManager.InstanceInit += HandleInstanceInit;
            // Real time is used throughout, so the easing speed ignores Time.timeScale.
            lastTime = Time.realtimeSinceStartup;
        }

        private void OnDestroy()
        {
            if (CameraSettingsManager.Instance != null)
            {
                CameraSettingsManager.Instance.CameraPositionChanged -= HandleCameraPositionChanged;
            }
            GameManager.InstanceInit -= HandleInstanceInit;
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            }
        }

        private void Update()
        {
            forwardCam = CameraForward;

            // Measured before any rotation this frame, so RotateCamera's stop test sees the angle
            // from the frame's start.
            currentAngle = Vector3.Angle(transform.forward, forwardCam);

            if (!isRotating)
            {
                // Rotation starts only above 20 degrees by default, so small camera sways leave
                // the object still.
                if (currentAngle > startRotationAngle)
                {
                    isRotating = true;
                }
            }
            else
            {
                RotateCamera();
            }

            lastAngle = currentAngle;

            lastTime = Time.realtimeSinceStartup;
        }

        private void HandleInstanceInit()
        {
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        }

        private void HandleLevelLoaded()
        {
            transform.rotation = Quaternion.Euler(CameraEulerAngle);
        }

        private void RotateCamera()
        {
            targetRotation = CameraEulerAngle;

            // The lerp fraction is real seconds elapsed times the dampening: 0.02 s * 5 = 0.1 of
            // the remaining gap. A long frame pushes the fraction past 1, which Quaternion.Lerp
            // clamps, so the object snaps.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(targetRotation), (Time.realtimeSinceStartup - lastTime) * rotationDampening);
            // Stops once under 3 degrees, provided the angle did not shrink by 3 or more since the
            // last frame.
            if (currentAngle < 3 && lastAngle - currentAngle < 3)
            {
                isRotating = false;
            }
        }

        private void HandleCameraPositionChanged(RelativeCameraPosition position, CameraType cameraType)
        {
            transform.rotation = Quaternion.Euler(CameraEulerAngle);
        }
    }
}
