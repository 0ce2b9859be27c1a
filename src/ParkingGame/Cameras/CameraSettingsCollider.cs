/*
 * A level trigger zone that, while the vehicle or the camera is inside it, blocks top view and
 * replaces the car camera's pitch limits and maximum distance with its own values. It puts the
 * saved values back once both have left. The saved* fields, guarded by isSaved, make the snapshot
 * get stored once and restored once. Vehicle entry saves at once and vehicle exit restores at
 * once; camera entry and exit act after a half-second delay, and only if the state still holds.
 * Game finish or restart cancels pending delays and restores.
 */
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.VehicleSettings;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace ParkingGame.Cameras
{
    public class CameraSettingsCollider : NestedLevelElement
    {
        public float heightMax;
        public float pitchAngleMin;
        public float pitchAngleMax;
        public float distanceMax;

        #region Private Fields
        private float heightTemp;
        private float heightTempMax;
        private float savedPitchAngle;
        private float savedPitchAngleMin;
        private float savedPitchAngleMax;
        private float savedDistance;
        private float savedDistanceMin;
        private float savedDistanceMax;

        private bool isSaved;

        /// <summary>
        /// A non-null reference means a vehicle or camera collider is currently inside the zone.
        /// </summary>
        private Collider currentCarTrigger;
        private Collider currentCameraTrigger;

        /// <summary>
        /// Counts the vehicle colliders inside, since one vehicle may bring several.
        /// currentCarTrigger clears only at zero: a car with two colliders gives 2, and only the
        /// second exit clears it.
        /// </summary>
        private int carCounter;

        /// <summary>
        /// The camera position at save time; only Center is swapped out and put back.
        /// </summary>
        private RelativeCameraPosition cameraEntrancePosition;

        private int vehicleLayer;
        private int cameraLayer;
        #endregion

        #region Protected Methods (Overrided Methods from NestedLevelElement)
        protected override void Awake()
        {
            base.Awake();

            // Layers are looked up once here for entry handling; exit handling looks them up again
            // on each call.
            cameraLayer = LayerMask.NameToLayer("Camera");
            vehicleLayer = LayerMask.NameToLayer("Vehicle");

            // If GameManager does not exist yet, this waits for InstanceInit; otherwise it
            // subscribes now. Either way HandleInstanceInit runs once.
            if (GameManager.Instance == null)
            {
                GameManager.InstanceInit += HandleInstanceInit;
            }
            else
            {
                HandleInstanceInit();
            }
        }

        protected override void OnDestroy()
        {
            GameManager.InstanceInit -= HandleInstanceInit;
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameFinished -= HandleGameFinished;
                GameManager.Instance.LevelLoaded -= HandleLevelLoaded;

                GameManager.Instance.GameRestart -= HandleGameFinished;
            }

            base.OnDestroy();
        }
        #endregion

        #region Private Methods
        void HandleInstanceInit()
        {
            // Leaving the static event first stops later inits from adding duplicate game
            // subscriptions.
            GameManager.InstanceInit -= HandleInstanceInit;

            GameManager.Instance.GameFinished += HandleGameFinished;
            // Restart shares the finish handler, so both cancel delays and restore the camera.
            GameManager.Instance.GameRestart += HandleGameFinished;
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        }

        void HandleGameFinished()
        {
            // Stops pending delayed saves and restores, so none of them runs after this reset.
            StopAllCoroutines();
            if (isSaved)
            {
                RestoreToSavedSettings();
            }
        }

        void HandleLevelLoaded()
        {
            // A new level starts the vehicle count at zero; the stored trigger references are not
            // cleared here.
            carCounter = 0;
        }

        void OnTriggerEnter(Collider other)
        {
            bool isCamera = other.gameObject.layer == this.cameraLayer;
            bool isVehicle = other.gameObject.layer == this.vehicleLayer;

            // Vehicle colliders count up and camera colliders are only recorded. Colliders on any
            // other layer return before the save logic.
            if (isVehicle)
            {
                currentCarTrigger = other;
                carCounter++;
            }
            else
            {
                if (!isCamera) return;
                currentCameraTrigger = other;
            }

            // Vehicle entry saves at once if nothing is saved yet. Camera entry, or vehicle entry
            // while already saved, starts a 0.5 s wait that saves only if the camera is still
            // inside and nothing is saved.
            if (isVehicle && !isSaved)
            {
                SaveSettings();
            }
            else
            {
                StartCoroutine(waitEntrance());
            }
        }

        IEnumerator waitEntrance()
        {
            yield return new WaitForSeconds(.5f);

            if (currentCameraTrigger != null && !isSaved)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Restores after 0.5 s only if both vehicle and camera are gone and a snapshot exists. A
        /// camera that leaves and re-enters within that time keeps the overrides.
        /// </summary>
        IEnumerator waitExit()
        {
            yield return new WaitForSeconds(.5f);


            if (currentCarTrigger == null && currentCameraTrigger == null && isSaved)
            {
                RestoreToSavedSettings();
            }
        }

        /// <summary>
        /// Same check as waitEntrance, with a 0.3 s wait.
        /// </summary>
        IEnumerator Delay()
        {
            yield return new WaitForSeconds(.3f);

            if (currentCameraTrigger != null && !isSaved)
            {
                SaveSettings();
            }
        }
        /// <summary>
        /// Same check as waitExit, with a 0.3 s wait.
        /// </summary>
        IEnumerator delayExit()
        {
            yield return new WaitForSeconds(.3f);

            if (currentCarTrigger == null && currentCameraTrigger == null && isSaved)
            {
                RestoreToSavedSettings();
            }
        }
        void OnTriggerExit(Collider other)
        {
            bool isCamera = other.gameObject.layer == LayerMask.NameToLayer("Camera");
            bool isVehicle = other.gameObject.layer == LayerMask.NameToLayer("Vehicle");

            if (isVehicle)
            {
                carCounter--;
                if (carCounter == 0)
                {
                    currentCarTrigger = null;
                }
            }
            else
            {
                if (!isCamera) return;
                currentCameraTrigger = null;
            }

            // Restores only when both are out and a snapshot exists: a vehicle exit restores
            // immediately, and a camera exit defers through waitExit. The inner condition repeats
            // the outer checks, so every camera exit that gets here takes that branch.
            if (currentCameraTrigger == null && currentCarTrigger == null && isSaved)
            {
                if (isVehicle)
                {
                    RestoreToSavedSettings();
                }

                else if (currentCarTrigger == null && currentCameraTrigger == null)
                {
                    StartCoroutine(waitExit());
                }
            }
        }

        /// <summary>
        /// The snapshot must be copied before the overrides are written below, or the zone's own
        /// values would be saved and later "restored".
        /// </summary>
        void SaveSettings()
        {
            CameraSettingsManager.Instance.BlockTopView = true;
            isSaved = true;

            savedDistance = CameraSettingsManager.Instance.CarCamera.distance;
            savedPitchAngle = CameraSettingsManager.Instance.CarCamera.pitchAngle;
            savedPitchAngleMin = CameraSettingsManager.Instance.CarCamera.pitchAngleMin;
            savedPitchAngleMax = CameraSettingsManager.Instance.CarCamera.pitchAngleMax;
            savedDistanceMin = CameraSettingsManager.Instance.CarCamera.distanceMin;
            savedDistanceMax = CameraSettingsManager.Instance.CarCamera.distanceMax;

            cameraEntrancePosition = CameraSettingsManager.Instance.CurrentCameraPosition;
            // A Center view is moved to Back while inside the zone and returned to Center on
            // restore.
            if (cameraEntrancePosition == RelativeCameraPosition.Center)
            {
                CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Back);
            }

            // distanceMin is saved but not overridden, though restore still writes it back.
            CameraSettingsManager.Instance.CarCamera.pitchAngleMin = pitchAngleMin;
            CameraSettingsManager.Instance.CarCamera.pitchAngleMax = pitchAngleMax;
            CameraSettingsManager.Instance.CarCamera.distanceMax = distanceMax;
        }

        /// <summary>
        /// Writes back the pitch angle and distance as well as the limits, so the camera returns to
        /// its framing at entry. Clearing isSaved lets the next entry save again.
        /// </summary>
        void RestoreToSavedSettings()
        {
            CameraSettingsManager.Instance.BlockTopView = false;
            if (cameraEntrancePosition == RelativeCameraPosition.Center)
            {
                CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Center);
            }


            CameraSettingsManager.Instance.CarCamera.pitchAngle = savedPitchAngle;
            CameraSettingsManager.Instance.CarCamera.distance = savedDistance;
            CameraSettingsManager.Instance.CarCamera.pitchAngleMin = savedPitchAngleMin;
            CameraSettingsManager.Instance.CarCamera.pitchAngleMax = savedPitchAngleMax;
            CameraSettingsManager.Instance.CarCamera.distanceMin = savedDistanceMin;
            CameraSettingsManager.Instance.CarCamera.distanceMax = savedDistanceMax;
            isSaved = false;
        }
        #endregion

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            // Each value is unboxed from object to float; a missing key throws
            // KeyNotFoundException and a non-float value throws InvalidCastException.
            if (elementParameters != null)
            {
                heightMax = (float)elementParameters["heightMax"];
                pitchAngleMin = (float)elementParameters["pitchAngleMin"];
                pitchAngleMax = (float)elementParameters["pitchAngleMax"];
                distanceMax = (float)elementParameters["distanceMax"];
                Debug.Log(distanceMax);
            }
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            // Creates the dictionary if absent, then writes the same four keys that loading reads.
            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }
            elementParameters["heightMax"] = heightMax;
            elementParameters["pitchAngleMin"] = pitchAngleMin;
            elementParameters["pitchAngleMax"] = pitchAngleMax;
            elementParameters["distanceMax"] = distanceMax;
        }
    }
}
