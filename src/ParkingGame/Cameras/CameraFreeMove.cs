/*
 * Turns touch drags on a touch surface into camera changes. One finger yaws and pitches the
 * outside car camera, or pans the cabin camera within fixed limits when the cabin camera is
 * active; two fingers pinch to change the car camera's distance. Touches are kept in a list from
 * the start to the end of a move, and the first two entries define the pinch. lastSqrMagnitude
 * carries the previous squared finger spacing from one moving call to the next. Ending or
 * cancelling a touch resets the cabin view to the vehicle's configured sensor rotation and raises
 * CameraMoved.
 */
using ParkingGame.VehicleSettings;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace ParkingGame.Cameras
{
    public class CameraFreeMove : TouchSurface
    {
        public static float pitchAngleChangeSpeed = 2;
        public static float angleChangeSpeed = 6;
        public static float distanceChangeSpeed = 0.8f;
        /// <summary>
        /// After every cabin pan step, angleX is clamped to [-15, 35] and angleY to [-40, 40];
        /// these statics are shared by every instance.
        /// </summary>
        public static float cabinPanXMax = 35.0f;
        public static float cabinPanXMin = -15.0f;
        public static float cabinPanYMax = 40.0f;
        public static float cabinPanYMin = -40.0f;

        public CarCameras carCamera;
        public CabinCamera cabinCamera;

        /// <summary>
        /// Caps each axis of the scaled drag delta. One fast swipe can therefore add at most 30/3 =
        /// 10 to yaw or pitch, or 30/10 = 3 to a cabin angle.
        /// </summary>
        private float maxCameraRotationIncrease = 30f;

        private Vector3 deltaPosition;
        private List<ObserverTouch> touches = new List<ObserverTouch>();

        private float lastSqrMagnitude;

        private static CameraFreeMove instance;
        /// <summary>
        /// Lazily finds the first CameraFreeMove in the scene and caches it; while none exists it
        /// stays null and searches again on each access.
        /// </summary>
        public static CameraFreeMove Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(CameraFreeMove)) as CameraFreeMove;
                }
                return instance;
            }
        }

        public event Action CameraMoved;

        /// <summary>
        /// Fills camera references left empty in the inspector: the car camera from the settings
        /// manager, the cabin camera by scene search. cabinCamera may stay null, which the cabin
        /// branches check.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if (carCamera == null)
            {
                carCamera = CameraSettingsManager.Instance.CarCamera;
            }
            if (cabinCamera == null)
            {
                cabinCamera = FindObjectOfType(typeof(CabinCamera)) as CabinCamera;
            }
        }

        public override void HandleColliderBeginMove(ObserverTouch touch)
        {
            base.HandleColliderBeginMove(touch);
            touches.Add(touch);
            // Any touch switches the camera to the Free position, except when it sits at Bonnet,
            // which is left unchanged.
            if (CameraSettingsManager.Instance != null
                && CameraSettingsManager.Instance.CurrentCameraPosition != RelativeCameraPosition.Bonnet)
            {
                CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Free);
            }
            // Seeding the spacing when the second finger lands keeps the first pinch step from
            // jumping by the whole finger distance.
            if (touches.Count == 2)
            {
                lastSqrMagnitude = (touches[1].position - touches[0].position).sqrMagnitude;
            }
        }

        public override void HandleColliderMoving(ObserverTouch touch)
        {
            // Example: a world delta of (1, -4) becomes (10, -40), is clamped to (10, -30), and y
            // is flipped to 30; this gives yaw +3.33 and pitch +10 on the outside camera.
            deltaPosition = touch.deltaWorldPosition * 10;
            deltaPosition.x = Mathf.Clamp(deltaPosition.x, -maxCameraRotationIncrease, maxCameraRotationIncrease);
            deltaPosition.y = Mathf.Clamp(deltaPosition.y, -maxCameraRotationIncrease, maxCameraRotationIncrease);
            deltaPosition.y = -deltaPosition.y;
            if (PlayerInput.Instance.ReverseSteering)
            {
                deltaPosition.x = -deltaPosition.x;
            }
            // With two or more touches, a move by either of the first two fingers counts as a
            // pinch and returns before rotation and base handling. A third finger's moves still
            // rotate.
            if (touches.Count > 1)
            {
                ObserverTouch t1 = touches[0];
                ObserverTouch t2 = touches[1];

                if (t2 == touch || t1 == touch)
                {
                    float sqrMagnitude = (t1.position - t2.position).sqrMagnitude;
                    // Fingers moving apart raise sqrMagnitude and shrink the distance. For
                    // example, a squared spacing that grows by 200 targets distance - 2, clamped
                    // to the min/max. The lerp covers only deltaTime * 0.8 of that gap per call,
                    // so the zoom eases in.
                    carCamera.distance = Mathf.Lerp(carCamera.distance, Mathf.Clamp(carCamera.distance + (lastSqrMagnitude - sqrMagnitude) / 100, carCamera.distanceMin, carCamera.distanceMax), Time.deltaTime * distanceChangeSpeed);

                    // Reports the pinch change to the car camera with false as its flag.
                    carCamera.OnDistanceChanged(false);

                    // Storing the spacing makes the next call measure only new finger motion.
                    lastSqrMagnitude = sqrMagnitude;
                    return;
                }
            }
            if (cabinCamera != null && CameraSettingsManager.Instance != null && CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)
            {
                cabinCamera.angleY = Mathf.Clamp(cabinCamera.angleY + deltaPosition.x / 10, cabinPanYMin, cabinPanYMax);
                cabinCamera.angleX = Mathf.Clamp(cabinCamera.angleX + deltaPosition.y / 10, cabinPanXMin, cabinPanXMax);
            }
            else
            {
                carCamera.yawAngle += deltaPosition.x / 3;
                carCamera.pitchAngle += deltaPosition.y / 3;
            }
            base.HandleColliderMoving(touch);
        }

        public override void HandleColliderEndMove(ObserverTouch touch)
        {
            base.HandleColliderEndMove(touch);
            // Ending any touch snaps the cabin angles back to the vehicle's configured sensor
            // rotation, so cabin panning lasts only while a finger is down.
            if (cabinCamera != null)
            {
                cabinCamera.angleX = VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.CabCameraPlacement.CabSensorOffset.Rotation.x;
                cabinCamera.angleY = VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.CabCameraPlacement.CabSensorOffset.Rotation.y;
            }
            // Remove ignores a touch that is not in the list. CameraMoved fires on every end or
            // cancel, including when the second finger lifts.
            touches.Remove(touch);
            OnCameraMoved();
        }

        public override void HandleColliderTouchCancel(ObserverTouch touch)
        {
            base.HandleColliderTouchCancel(touch);
            // Reuses the end logic, so a cancelled touch leaves the list and resets the cabin view
            // like a lifted one; the base class gets both its cancel and its end call.
            HandleColliderEndMove(touch);
        }

        private void OnCameraMoved()
        {
            // The null check skips raising the event when nothing is subscribed.
            if (CameraMoved != null)
            {
                CameraMoved();
            }
        }

        /// <summary>
        /// Applies the same rotation split as a one-finger drag but to raw x and y. There is no ×10
        /// scaling, clamping, vertical flip or reverse-steering inversion, and CameraMoved is not
        /// raised; for example, x = 30 adds 10 to yaw.
        /// </summary>
        public void AngleCameraDirectly(float x, float y)
        {
            if (cabinCamera != null && CameraSettingsManager.Instance != null && CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)
            {
                cabinCamera.angleY = Mathf.Clamp(cabinCamera.angleY + x / 10, cabinPanYMin, cabinPanYMax);
                cabinCamera.angleX = Mathf.Clamp(cabinCamera.angleX + y / 10, cabinPanXMin, cabinPanXMax);
            }
            else
            {
                carCamera.yawAngle += x / 3;
                carCamera.pitchAngle += y / 3;
            }
        }
    }
}
