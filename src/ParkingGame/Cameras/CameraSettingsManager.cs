/*
 * Lazily created singleton that switches between the outside follow camera and the cabin camera
 * and ties scene buttons to outside camera placements. The constructor hooks Init to
 * GameManager.InstanceInit. Once a vehicle loads, or once the intro animation finishes when one
 * exists, it collects every CameraPositionCommand, subscribes to their buttons, computes distance
 * limits and switches to the outside view. Button presses, SetCameraPosition and
 * ForceCameraPosition update currentPosition, apply yaw, distance, pitch and target to CarCamera,
 * and raise CameraPositionChanged or ExternalCameraPositionSet. ShowElementWithCameraType listens
 * to CameraPositionChanged to show or hide its own game object per camera type.
 */
using ParkingGame.Gameplay;
using ParkingGame.IntroCameraAnimation;
using ParkingGame.VehicleSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ParkingGame.Cameras
{
    public class CameraSettingsManager
    {
        #region Constructors
        /// <summary>
        /// Init runs immediately and again on each GameManager.InstanceInit, so a newly created
        /// GameManager also gets the VehicleLoaded subscription.
        /// </summary>
        private CameraSettingsManager()
        {
            GameManager.InstanceInit += Init;
            Init();
        }
        #endregion

        #region Singleton Properties

        private static CameraSettingsManager instance;
        /// <summary>
        /// Created on first access; nothing in this class resets it.
        /// </summary>
        public static CameraSettingsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CameraSettingsManager();
                }
                return instance;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Both cameras stay null until RegisterCarCam and RegisterCabinCam are called.
        /// SetCameraType, InitSettings and SetFreeMoveMode dereference them, so registration must
        /// come first.
        /// </summary>
        public CarCameras CarCamera { get; private set; }
        public Camera CabCamera { get; private set; }

        private CameraType currentType;
        public CameraType CurrentCamType
        {
            get { return currentType; }
            // Raises cameraTypeChange on every assignment, even when the type is unchanged.
            private set
            {
                currentType = value;
                if (cameraTypeChange != null)
                    cameraTypeChange(currentType);
            }
        }

        private RelativeCameraPosition currentPosition = RelativeCameraPosition.Back;
        public RelativeCameraPosition CurrentCameraPosition { get { return currentPosition; } }

        /// <summary>
        /// While true, SetFreeMoveMode returns at once, so currentPosition and the camera target
        /// stay as they are.
        /// </summary>
        public bool isInLockedState;

        public bool BlockTopView { get; set; }

        /// <summary>
        /// SetCameraForBusStop stores the yaw, distance and pitch it is about to overwrite here;
        /// the target is not stored.
        /// </summary>
        public OutsideCameraSetting LastOutsideCameraSettings { get; set; }

        /// <summary>
        /// Invoked when the camera position or camera type is changed.
        /// </summary>
        public event Action<RelativeCameraPosition, CameraType> CameraPositionChanged;

        /// <summary>
        /// Invoked when external camera position is set.
        /// </summary>
        public event Action<RelativeCameraPosition> ExternalCameraPositionSet;

        public Action<CameraType> cameraTypeChange;
        #endregion

        #region Privates
        /// <summary>
        /// Maps each position to its scene command. If two commands share a position, the one found
        /// later overwrites the earlier entry.
        /// </summary>
        private Dictionary<RelativeCameraPosition, CameraPositionCommand> buttons = new Dictionary<RelativeCameraPosition, CameraPositionCommand>();
        #endregion

        #region Methods
        /// <summary>
        /// Whether to wait for the intro animation is decided here, from whether
        /// IntroCameraAnimations exists when Init runs.
        /// </summary>
        private void Init()
        {
            if (GameManager.Instance != null)
            {
                if (IntroCameraAnimations.Instance != null)
                {
                    GameManager.Instance.VehicleLoaded += InitButtonEventsForIntroCamera;
                }
                else
                {
                    GameManager.Instance.VehicleLoaded += InitButtonEvents;
                }

                LastOutsideCameraSettings = new OutsideCameraSetting();
            }
        }
        public void RegisterCabinCam(Camera camera)
        {
            CabCamera = camera;
        }

        public void RegisterCarCam(CarCameras carCamera)
        {
            CarCamera = carCamera;
        }

        private void InitButtonEventsForIntroCamera()
        {
            IntroCameraAnimations.Instance.IntroCameraAnimationFinished += IntroCameraAnimations_Instance_IntroCameraAnimationFinished;
        }

        /// <summary>
        /// One-shot handler: it removes itself before initialising, so a second intro finish does
        /// not rescan the scene.
        /// </summary>
        private void IntroCameraAnimations_Instance_IntroCameraAnimationFinished()
        {
            IntroCameraAnimations.Instance.IntroCameraAnimationFinished -= IntroCameraAnimations_Instance_IntroCameraAnimationFinished;
            InitButtonEvents();
        }

        private void InitButtonEvents()
        {
            // Runs once per subscription; later vehicle loads go to InitSettings instead, but only
            // when no intro animation exists.
            GameManager.Instance.VehicleLoaded -= InitButtonEvents;

            // This overload of FindObjectsOfType returns only active objects, so buttons that are
            // inactive at this point are never registered.
            var camPosCommands = UnityEngine.Object.FindObjectsOfType(typeof(CameraPositionCommand));
            if (camPosCommands != null)
            {
                foreach (var m in camPosCommands)
                {
                    CameraPositionCommand camPosCmd = (CameraPositionCommand)m;
                    camPosCmd.button.StateChange += HandleButtonStateChange;
                    buttons[camPosCmd.cameraPosition] = camPosCmd;
                }
            }
            InitSettings();

            if (IntroCameraAnimations.Instance == null)
            {
                GameManager.Instance.VehicleLoaded += InitSettings;
            }

        }

        private void InitSettings()
        {
            // Each vehicle load starts from the Back position, or free mode if no Back button is
            // registered.
            SetOutsideCameraPosition(RelativeCameraPosition.Back);

            // Extents are half-sizes. For extents (1, 0.8, 2.5) the loop leaves largest 2.5 and
            // second 1, so distanceMin = sqrt(6.25 + 1) + 0.5 ≈ 3.19, the half-diagonal of the
            // largest face plus a 0.5 margin.
            var largestExtent = float.MinValue;
            var secondLargestExtent = float.MinValue;

            var targetSizeExtents = GameManager.Instance.VehicleSize.totalBounds.extents;
            for (int i = 0; i < 3; i++)
            {
                //Find the two largest extents of the vehicle
                if (targetSizeExtents[i] > largestExtent)
                {
                    secondLargestExtent = largestExtent;
                    largestExtent = targetSizeExtents[i];
                }
                else if (targetSizeExtents[i] > secondLargestExtent)
                {
                    secondLargestExtent = targetSizeExtents[i];
                }
            }

            CarCamera.distanceMin = Mathf.Sqrt(largestExtent * largestExtent + secondLargestExtent * secondLargestExtent) + 0.5f;

            // set distanceMax from vehicle settings
            CarCamera.distanceMax = VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.OutsideMaxDistance;

            {
                // The camera is snapped into place only when no intro animation exists.
                if (IntroCameraAnimations.Instance == null)
                    CarCamera.SetInPlaceImmediately();
            }
            // Initialisation always ends in the outside view.
            SetCameraType(CameraType.Outside);
        }

        /// <summary>
        /// Selects the button for currentPosition, or falls back to free mode when none is
        /// registered.
        /// </summary>
        private void SetButtonState()
        {
            CameraPositionCommand cmd;
            if (buttons.TryGetValue(currentPosition, out cmd))
            {
                cmd.button.defaultState = true;
                cmd.button.State = true;
            }
            else
            {
                SetFreeMoveMode();
            }
        }

        private void HandleButtonStateChange(bool isOn, SwitchButton switchButton)
        {
            // Only the switch-on transition is handled; turning a button off does nothing here.
            if (isOn)
            {
                var cmd = switchButton.GetComponent<CameraPositionCommand>();
                // The position is stored before SetCameraType so that listeners to
                // cameraTypeChange see the new position.
                currentPosition = cmd.cameraPosition;
                SetCameraType(cmd.cameraType);

                // Cabin commands only switch cameras; outside commands also move the camera via
                // SetCameraPosition.
                if (cmd.cameraType == CameraType.Outside)
                {
                    SetCameraPosition(currentPosition);
                }

                OnCameraPositionChanged(currentPosition, CurrentCamType);
            }
        }

        public RelativeCameraPosition getCameraCurrentMode()
        {
            return currentPosition;
        }

        public bool IsInFreeMode()
        {
            if (currentPosition == RelativeCameraPosition.Free)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Targets the vehicle's Center sensor if one exists, otherwise the vehicle root. If the
        /// cabin camera is off, it turns off the first pressed button without raising its event, so
        /// no position button looks selected.
        /// </summary>
        private void SetFreeMoveMode()
        {
            if (isInLockedState)
            {
                return;
            }
            // currentPosition becomes Free even when there is no vehicle to retarget.
            currentPosition = RelativeCameraPosition.Free;

            CarProximitySensor sensorCenter = null;
            if (GameManager.Instance != null && GameManager.Instance.Vehicle != null)
            {
                if (GameManager.Instance.Vehicle.Sensors != null)
                {
                    sensorCenter = GameManager.Instance.Vehicle.Sensors.FirstOrDefault(x => x.relativePosition == RelativeCameraPosition.Center);
                }

                if (sensorCenter == null)
                {
                    CarCamera.target = GameManager.Instance.Vehicle.transform;
                }
                else
                {
                    CarCamera.target = sensorCenter.transform;
                }

                if (!CabCamera.enabled)
                {
                    foreach (var b in buttons.Values)
                    {
                        if (b.button.State)
                        {
                            b.button.SetStateWithoutEvent(false);
                            break;
                        }
                    }
                }
            }
        }

        public void ChangeCameraType(CameraType cameraType)
        {
            SetCameraType(cameraType);
            // Always reports Back as the position, whatever currentPosition holds.
            OnCameraPositionChanged(RelativeCameraPosition.Back, cameraType);
        }

        public void SetCameraType(CameraType cameraType)
        {
            // A value other than Outside or Cabin leaves both cameras as they are but is still
            // stored and raised.
            switch (cameraType)
            {
                case CameraType.Outside:
                    CarCamera.camera.enabled = true;
                    CabCamera.enabled = false;
                    break;
                case CameraType.Cabin:
                    CarCamera.camera.enabled = false;
                    CabCamera.enabled = true;
                    break;
            }

            CurrentCamType = cameraType;
        }

        public Camera GetCurrentCamera()
        {
            switch (CurrentCamType)
            {
                case CameraType.Outside:
                    return CarCamera.camera;
                case CameraType.Cabin:
                    return CabCamera;
            }

            // Reached for any type other than Outside or Cabin.
            return null;
        }

        /// <summary>
        /// Sets the state of the button, but only for outside camera.
        /// </summary>
        public void SetOutsideCameraPosition(RelativeCameraPosition position)
        {
            currentPosition = position;

            CameraPositionCommand cmd;
            if (buttons.TryGetValue(currentPosition, out cmd))
            {
                cmd.button.defaultState = true;
                cmd.button.State = true;
            }

            else
            {
                SetFreeMoveMode();
            }
        }

        /// <summary>
        /// Sets the state of the button and an actual camera position, but only for outside camera.
        /// </summary>
        public void SetCameraPosition(RelativeCameraPosition position)
        {
            // With reverse steering, Left and Right are swapped. For example, Left becomes Right,
            // and that swapped value is what gets stored and passed to ExternalCameraPositionSet.
            if (position != RelativeCameraPosition.Free)
            {
                if (PlayerInput.Instance.ReverseSteering &&
                    (position == RelativeCameraPosition.Left ||
                     position == RelativeCameraPosition.Right))
                {
                    position = position == RelativeCameraPosition.Left
                        ? RelativeCameraPosition.Right
                        : RelativeCameraPosition.Left;
                }

                currentPosition = position;

                var settings = VehicleSettingsManager.Instance.CurrentVehicleSettings;
                // The first outside setting with a matching position wins.
                var cameraSetting = settings.CameraSettings.OutsideCameraPositions.FirstOrDefault(x => x.RelativePosition == position);

                SetCameraParameters(cameraSetting);
            }
            else
            {
                SetFreeMoveMode();
            }

            OnExternalCameraPositionSet(position);

        }

        private void SetCameraParameters(OutsideCameraSetting cameraSetting)
        {
            CarCamera.yawAngle = cameraSetting.YawAngle;
            CarCamera.distance = cameraSetting.Distance;
            CarCamera.pitchAngle = cameraSetting.PitchAngle;
            CarCamera.target = SelectCameraTarget(cameraSetting.Target);

            // OnDistanceChanged is called only after yaw, distance, pitch and target are all set.
            CarCamera.OnDistanceChanged(true);
        }

        /// <summary>
        /// Applies the given setting directly, without the reverse-steering swap, and selects the
        /// matching button or free mode.
        /// </summary>
        public void ForceCameraPosition(OutsideCameraSetting cameraSetting)
        {
            currentPosition = (cameraSetting.RelativePosition);
            SetButtonState();
            SetCameraParameters(cameraSetting);
        }

        public Transform SelectCameraTarget(CameraTarget camTarget)
        {
            // The vehicle root is the fallback for every case, including a sensor that is missing.
            Transform selectedTarget = GameManager.Instance.Vehicle.transform;
            var proximitySensors = GameManager.Instance.Vehicle.Sensors;

            switch (camTarget)
            {
                case CameraTarget.Trailer:
                    if (GameManager.Instance.Trailers != null)
                    {
                        // The last element of Trailers is used.
                        selectedTarget = GameManager.Instance.Trailers[GameManager.Instance.Trailers.Length - 1].transform;
                    }
                    break;

                case CameraTarget.SensorBack:
                    {
                        var sensor = proximitySensors.FirstOrDefault(x => x.relativePosition == RelativeCameraPosition.Back);
                        if (sensor != null)
                        {
                            selectedTarget = sensor.transform;
                        }
                    }
                    break;

                case CameraTarget.SensorFront:
                    {
                        var sensor = proximitySensors.FirstOrDefault(x => x.relativePosition == RelativeCameraPosition.Front);
                        if (sensor != null)
                        {
                            selectedTarget = sensor.transform;
                        }
                    }
                    break;

                case CameraTarget.SensorLeft:
                    {
                        var sensor = proximitySensors.FirstOrDefault(x => x.relativePosition == RelativeCameraPosition.Left);
                        if (sensor != null)
                        {
                            selectedTarget = sensor.transform;
                        }
                    }

                    break;

                case CameraTarget.SensorRight:
                    {
                        var sensor = proximitySensors.FirstOrDefault(x => x.relativePosition == RelativeCameraPosition.Right);
                        if (sensor != null)
                        {
                            selectedTarget = sensor.transform;
                        }
                    }
                    break;

                case CameraTarget.SensorCenter:
                    {
                        var sensor = proximitySensors.FirstOrDefault(x => x.relativePosition == RelativeCameraPosition.Center);
                        if (sensor != null)
                        {
                            selectedTarget = sensor.transform;
                        }
                    }
                    break;

                case CameraTarget.BusStop:
                    // Requires the active waypoint to be a BusStop, or the cast throws.
                    selectedTarget = ((Waypoints.BusStop)Waypoints.WaypointManager.Instance.ActiveWaypoint).CamPos;
                    break;


                case CameraTarget.SensorBonnet:
                    {
                        var sensor = proximitySensors.FirstOrDefault(x => x.relativePosition == RelativeCameraPosition.Bonnet);
                        if (sensor != null)
                        {
                            selectedTarget = sensor.transform;
                        }
                    }
                    break;
            }

            return selectedTarget;
        }

        private void OnCameraPositionChanged(RelativeCameraPosition position, CameraType type)
        {
            if (CameraPositionChanged != null)
                CameraPositionChanged(position, type);
        }
        private void OnExternalCameraPositionSet(RelativeCameraPosition position)
        {
            if (ExternalCameraPositionSet != null)
                ExternalCameraPositionSet(position);
        }

        public void SetCameraForBusStop()
        {
            // Same cast requirement as the BusStop target; the saved yaw, distance and pitch let
            // the previous outside view be restored later.
            Waypoints.BusStop bus = (Waypoints.BusStop)Waypoints.WaypointManager.Instance.ActiveWaypoint;
            LastOutsideCameraSettings.YawAngle = CarCamera.yawAngle;
            LastOutsideCameraSettings.Distance = CarCamera.distance;
            LastOutsideCameraSettings.PitchAngle = CarCamera.pitchAngle;
            CarCamera.yawAngle = bus.busOutsideCameraYaw;
            CarCamera.distance = bus.busOutsideCameraDistance;
            CarCamera.pitchAngle = bus.busOutsideCameraPich;
            CarCamera.target = SelectCameraTarget(CameraTarget.BusStop);
            CarCamera.OnDistanceChanged(true);
        }
        #endregion

    }
    /// <summary>
    /// Shows or hides its own game object according to the current camera type. With
    /// stateWithCamera true, the object is active only when the type matches cameraType; with
    /// false, the reverse holds.
    /// </summary>
    public class ShowElementWithCameraType : MonoBehaviour
    {
        public CameraType cameraType;
        public bool stateWithCamera = true;

        /// <summary>
        /// Set to (CameraType)(-1) so that, unless CameraType defines -1, the first SetState call
        /// is not skipped.
        /// </summary>
        private CameraType lastCameraType = (CameraType)(-1);

        protected virtual void Awake()
        {
            if (GameManager.Instance != null)
            {
                Init();
            }
            else
            {
                // Without a GameManager yet, Init waits for InstanceInit.
                GameManager.InstanceInit += Init;
            }
        }

        void HandleCameraPositionChanged(RelativeCameraPosition position, CameraType newCameraType)
        {
            SetState(newCameraType);
        }

        /// <summary>
        /// The event subscription survives SetActive(false), so an inactive object can be turned
        /// back on. OnEnable re-syncs, but SetState skips the call if the type matches the last one
        /// applied.
        /// </summary>
        protected void OnEnable()
        {
            if (CameraSettingsManager.Instance != null)
            {
                SetState(CameraSettingsManager.Instance.CurrentCamType);
            }
        }

        protected virtual void OnDestroy()
        {
            if (CameraSettingsManager.Instance != null)
            {
                CameraSettingsManager.Instance.CameraPositionChanged -= HandleCameraPositionChanged;
            }
            GameManager.InstanceInit -= Init;
        }

        private void Init()
        {
            // Init removes itself, so it runs at most once through InstanceInit.
            GameManager.InstanceInit -= Init;
            if (CameraSettingsManager.Instance != null)
            {
                CameraSettingsManager.Instance.CameraPositionChanged += HandleCameraPositionChanged;
                SetState(CameraSettingsManager.Instance.CurrentCamType);
            }
        }

        protected void SetState(CameraType newCameraType)
        {
            // A repeated type is ignored, so SetActive is called only when the camera type
            // actually changes.
            if (newCameraType == lastCameraType) return;

            if (cameraType == newCameraType)
            {
                gameObject.SetActive(stateWithCamera);
            }
            else
            {
                gameObject.SetActive(!stateWithCamera);
            }

            lastCameraType = newCameraType;
        }
    }
}
