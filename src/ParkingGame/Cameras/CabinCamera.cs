/*
 * Attaches a cabin camera rig to the loaded vehicle and places the cabin view and up to three
 * mirror cameras from that vehicle's camera settings. Awake registers the cabin Camera with
 * CameraSettingsManager and subscribes to GameManager events. When a vehicle loads,
 * PlaceCabinCamera parents the rig to the vehicle and applies the offsets. Game finish, restart
 * and level preload all detach the rig again. Every frame, Update eases the cabin camera's local
 * rotation toward the public angleX/angleY fields, which PlaceCabinCamera seeds.
 */
using System;
using ParkingGame.Gameplay;
using ParkingGame.VehicleSettings;
using UnityEngine;

namespace ParkingGame.Cameras
{
    public class CabinCamera : MonoBehaviour
    {
        /// <summary>
        /// Target pitch in degrees that Update eases toward; together with angleY it is reset from
        /// the sensor offset rotation on each placement.
        /// </summary>
        public float angleX;

        public float angleY;
        /// <summary>
        /// Multiplier on Time.deltaTime for the rotation lerp; at 60 fps (deltaTime about 0.0167)
        /// each frame covers about 5% of the remaining rotation.
        /// </summary>
        private float angleSpeed = 3f;
        public Transform cabCam;
        public MirrorCameras mirrorCameras;

        private void Awake()
        {
            // cabCam must be assigned before Awake runs, because CameraSettingsManager enables and
            // disables this Camera when it switches camera type.
            CameraSettingsManager.Instance.RegisterCabinCam(cabCam.GetComponent<Camera>());
            GameManager.Instance.VehicleLoaded += HandleCarLoaded;
            GameManager.Instance.GameFinished += HandleGameFinished;
            GameManager.Instance.GameRestart += HandleGameFinished;
            // All three end-of-round events share one handler, so the rig stops being a child of
            // the vehicle in each case.
            GameManager.Instance.LevelPreload += HandleGameFinished;
        }

        private void OnDestroy()
        {
            // Unsubscribing is skipped when no GameManager instance exists.
            if (GameManager.Instance != null)
            {
                GameManager.Instance.VehicleLoaded -= HandleCarLoaded;
                GameManager.Instance.GameFinished -= HandleGameFinished;
                GameManager.Instance.GameRestart -= HandleGameFinished;
                GameManager.Instance.LevelPreload -= HandleGameFinished;
            }
        }

        private void HandleCarLoaded()
        {
            PlaceCabinCamera(VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings);
        }

        public void PlaceCabinCamera(CarCameraSettings cameraPlacement)
        {
            // With no vehicle nothing is moved, and the mirrors keep their previous enabled state.
            if (GameManager.Instance.Vehicle == null)
            {
                return;
            }
            // Parenting first and then resetting the local transform puts the rig at the vehicle
            // origin, so every offset below is relative to the vehicle.
            transform.parent = GameManager.Instance.Vehicle.transform;
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;

            cabCam.localRotation = Quaternion.Euler(cameraPlacement.CabCameraPlacement.CabSensorOffset.Rotation);
            cabCam.localPosition = cameraPlacement.CabCameraPlacement.CabSensorOffset.Position;

            // Only pitch (x) and yaw (y) are kept for Update, which builds its target from a
            // Vector2. Any roll (z) in the offset is eased back to zero over the following frames.
            angleX = cameraPlacement.CabCameraPlacement.CabSensorOffset.Rotation.x;
            angleY = cameraPlacement.CabCameraPlacement.CabSensorOffset.Rotation.y;

            // The left mirror reuses the right-hand placement reflected across the vehicle's local
            // YZ plane. For example, position (0.9, 1.5, 0.4) with rotation (0, 20, 5) becomes
            // (-0.9, 1.5, 0.4) with rotation (0, -20, -5).
            if (mirrorCameras.leftMirror != null)
            {
                if (cameraPlacement.UseMirrors)
                {
                    var mirrorPosition = cameraPlacement.CabCameraPlacement.MirrorPlacement.Position;
                    mirrorPosition.x = -mirrorPosition.x;
                    var mirrorRotation = cameraPlacement.CabCameraPlacement.MirrorPlacement.Rotation;
                    mirrorRotation.y = -mirrorRotation.y;
                    mirrorRotation.z = -mirrorRotation.z;

                    mirrorCameras.leftMirror.transform.localPosition = mirrorPosition;
                    mirrorCameras.leftMirror.transform.localRotation = Quaternion.Euler(mirrorRotation);
                    mirrorCameras.leftMirror.enabled = true;
                }
                else
                {
                    mirrorCameras.leftMirror.enabled = false;
                }
            }

            if (mirrorCameras.rightMirror != null)
            {
                if (cameraPlacement.UseMirrors)
                {
                    mirrorCameras.rightMirror.transform.localPosition = cameraPlacement.CabCameraPlacement.MirrorPlacement.Position;
                    mirrorCameras.rightMirror.transform.localRotation = Quaternion.Euler(cameraPlacement.CabCameraPlacement.MirrorPlacement.Rotation);
                    mirrorCameras.rightMirror.enabled = true;
                }
                else
                {
                    mirrorCameras.rightMirror.enabled = false;
                }
            }

            if (mirrorCameras.middleMirror != null)
            {
                // The middle mirror needs both UseMirrors and UseMiddleMirror to be true.
                if (cameraPlacement.UseMirrors && cameraPlacement.UseMiddleMirror)
                {
                    mirrorCameras.middleMirror.transform.localPosition = cameraPlacement.CabCameraPlacement.MirrorPlacementMiddle.Position;
                    mirrorCameras.middleMirror.transform.localRotation = Quaternion.Euler(cameraPlacement.CabCameraPlacement.MirrorPlacementMiddle.Rotation);
                    mirrorCameras.middleMirror.enabled = true;
                }
                else
                {
                    mirrorCameras.middleMirror.enabled = false;
                }
            }
        }

        private void HandleGameFinished()
        {
            // Setting Transform.parent to null keeps the rig's world position and rotation where
            // they were.
            transform.parent = null;
        }

        /// <summary>
        /// Inspector container for the mirror cameras; a null entry is skipped by PlaceCabinCamera.
        /// </summary>
        [Serializable]
        public class MirrorCameras
        {
            public Camera leftMirror;
            public Camera rightMirror;
            public Camera middleMirror;
        }

        [Serializable]
        public class CamerasPlacement
        {
            public TransformValue cabSensorOffset;
            public TransformValue mirrorPlacement;
            public TransformValue mirrorPlacementMiddle;

            public TransformValue CabSensorOffset { get { return cabSensorOffset; } set { cabSensorOffset = value; } }
            public TransformValue MirrorPlacement { get { return mirrorPlacement; } set { mirrorPlacement = value; } }
            public TransformValue MirrorPlacementMiddle { get { return mirrorPlacementMiddle; } set { mirrorPlacementMiddle = value; } }

            /// <summary>
            /// Chains to the two-argument constructor and then creates the middle placement, so all
            /// three values are set. The two-argument constructor leaves mirrorPlacementMiddle
            /// unassigned.
            /// </summary>
            public CamerasPlacement()
                : this(new TransformValue(), new TransformValue())
            {
                mirrorPlacementMiddle = new TransformValue();
            }

            public CamerasPlacement(TransformValue cabSensorOffset, TransformValue mirrorPlacement)
            {
                this.cabSensorOffset = cabSensorOffset;
                this.mirrorPlacement = mirrorPlacement;
            }
        }

        private void Update()
        {
            // Quaternion.Lerp clamps its factor to 1, so a frame longer than about 0.33 s snaps
            // straight to the target angles.
            cabCam.localRotation = Quaternion.Lerp(cabCam.localRotation, Quaternion.Euler(new Vector2(angleX, angleY)), Time.deltaTime * angleSpeed);
        }
    }
}
