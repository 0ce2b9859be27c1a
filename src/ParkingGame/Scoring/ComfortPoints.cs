/*
 * Keeps a running comfort score for a driving level and shows a bonus or penalty message for each
 * scored event. Each Vector2 setting holds the reward in x and the penalty in y, and single floats
 * hold penalty-only events. OnVehicleLoaded resets the score and all per-run flags whenever a
 * vehicle is loaded. It also hooks the vehicle's collision event so crashes are penalised at most
 * once per nextPenalityTimeForCrash seconds. DecreasePoints ends the game as failed once the score
 * reaches minPoints. The bus-stop cutscene coroutine hides the HUD, turns the camera and resumes
 * the run or ends it.
 */
using System.Collections;
using UnityEngine;
using ParkingGame.Waypoints;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;

namespace ParkingGame.Scoring
{
    public class ComfortPoints : MonoBehaviour
    {
        /// <summary>
        /// Cached on first access to Instance through FindObjectOfType; stays null while no
        /// ComfortPoints exists in the scene.
        /// </summary>
        private static ComfortPoints _instance = null;

        public float startPoints = 500f;
        public float maxPoints = 1000f;
        public float minPoints = 0f;

        /// <summary>
        /// Game time of the last penalised crash; 0 after each vehicle load.
        /// </summary>
        private float _lastCrashTime;

        /// <summary>
        /// Set to startPoints on vehicle load and clamped to the range minPoints to maxPoints after
        /// each IncreasePoints or DecreasePoints call that reaches the clamp.
        /// </summary>
        public float currentPoints;

        /// <summary>
        /// x is added on success, y (negative) on failure, both scaled by the caller's multiplier.
        /// </summary>
        public Vector2 doorsPoints = new Vector2(40f, -40f);
        public Vector2 crossroadPoints = new Vector2(40f, -40f);
        public Vector2 speedPoints = new Vector2(5f, -40f);
        public Vector2 signPoints = new Vector2(40f, -40f);
        public Vector2 waypointPoints = new Vector2(40f, -10f);
        public Vector2 blinkersPoints = new Vector2(40f, -40f);
        public Vector2 seatbeltPoints = new Vector2(40f, -40f);
        public Vector2 headLightsPoints = new Vector2(40f, -40f);
        public Vector2 wipersPoints = new Vector2(40f, -40f);
        /// <summary>
        /// Crash penalty ignores the multiplier passed to DecreasePoints.
        /// </summary>
        public float crashPoints = -40f;
        public float doubleLinePoints = -40f;

        public float nextPenalityTimeForSpeed = 5f;
        public float nextRewardTimeForSpeed = 5f;
        public float allowedSpeedExced = 5f;
        public float nextPenalityTimeForSeatbelt = 5f;
        public float nextPenalityTimeForHeadlights = 10f;
        public float nextPenalityTimeForWipers = 10f;
        public float nextPenalityTimeForDoubleLine = 5f;
        public float allowedTimeForExceededSpeed = 1f;
        public float defaultSpeedLimit = 90f;
        public float nextPenalityTimeForCrash = 2f;

        /*braking*/
        [HideInInspector]
        public float safeBrakingSpeed = 2f;
        /// <summary>
        /// Braking penalties apply only while trackBraking is true; otherwise DecreasePoints
        /// returns before any change.
        /// </summary>
        [HideInInspector]
        public float nextPenalityTimeForBrake = 2f;

        [HideInInspector]
        public float brakingPoints = -40f;
        [HideInInspector]
        public bool trackBraking;

        [HideInInspector]
        public AnimationCurve brakeTimeAllowed;
        [HideInInspector]
        public bool contantCurveTimeCalculate;

        public GameObject[] objectsToDisableOnCutScene;

        /// <summary>
        /// Red styling for penalty messages and green for bonus messages.
        /// </summary>
        private MessageStyle penalityStyle = new MessageStyle(Color.red, true, MessageIcon.None);
        private MessageStyle bonusStyle = new MessageStyle(Color.green, true, MessageIcon.None);
        public enum ComfortPointsType
        {
            Doors,
            Crossroad,
            Speed,
            Sign,
            Braking,
            Crash,
            Waypoint,
            Seatbelt,
            Blinkers,
            DoubleLine,
            HeadLights,
            Wipers,
        }

        public static ComfortPoints Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(ComfortPoints)) as ComfortPoints;
                }
                return _instance;
            }
        }
        public float CurrentBrakingValue { get; set; }
        public float NextBusStopTime { get; set; }
        public ChangeDoorCommand ChangeDoorButton { get; set; }

        public bool Seatbelts { get; set; }
        public bool SeatbeltBonusGranted { get; set; }

        public bool HeadLights { get; set; }
        public bool HeadLightsBonusGranted { get; set; }

        /// <summary>
        /// Setting the property also drives the "IsOn" flag of both wiper animators on the loaded
        /// vehicle, which must be a Car for the cast to succeed.
        /// </summary>
        public bool Wipers
        {
            get
            {
                return _wipers;
            }
            set
            {
                _wipers = value;
                if (GameManager.Instance.Vehicle != null)
                {
                    var car = (Car)GameManager.Instance.Vehicle;
                    if (car.insideWipers != null)
                    {
                        car.insideWipers.SetBool("IsOn", _wipers);
                    }
                    if (car.outsideWipers != null)
                    {
                        car.outsideWipers.SetBool("IsOn", _wipers);
                    }
                }
            }
        }

        public bool WipersBonusGranted { get; set; }

        private bool _wipers;

        void Start()
        {
            GameManager.Instance.VehicleLoaded += OnVehicleLoaded;
            // The door button is found by name and hidden until the bus-stop cutscene shows it
            // again.
            GameObject go = GameObject.Find("ChangeDoorButton");
            if (go != null)
            {
                ChangeDoorButton = go.GetComponent<ChangeDoorCommand>();
                if (ChangeDoorButton != null)
                {
                    ChangeDoorButton.gameObject.SetActive(false);
                }
            }
        }

        void OnDestroy()
        {
            GameManager.Instance.VehicleLoaded -= OnVehicleLoaded;
        }

        private void OnVehicleLoaded()
        {
            currentPoints = startPoints;
            // Subscribes to the newly loaded vehicle's collision event; each load adds one more
            // handler to that vehicle.
            GameManager.Instance.Vehicle.VehicleCollision += OnVehicleCrashed;

            if (ChangeDoorButton != null)
            {
                ChangeDoorButton.DoorsOpened = false;
                ChangeDoorButton.gameObject.SetActive(false);
            }
            SetupHUDForCutscene(false);
            // Stops any running bus-stop cutscene so it cannot end the new run or re-show the door
            // button.
            StopAllCoroutines();
            Seatbelts = false;
            SeatbeltBonusGranted = false;
            HeadLights = false;
            HeadLightsBonusGranted = false;
            // Writes the field directly, so the wiper animators are not touched during the reset.
            _wipers = false;
            WipersBonusGranted = false;
            _lastCrashTime = 0f;

            GameStateRecording.ComfortStateRecorder recorder = GetComponent<GameStateRecording.ComfortStateRecorder>();
            if (recorder != null && recorder.ObjectState != null)
            {
                // The recorder is reset only when it exists and already holds state.
                recorder.RestartClear();
                recorder.InitVariables();
            }
        }

        private void OnVehicleCrashed(Collision collision)
        {
            // Crashes closer together than nextPenalityTimeForCrash count once. With 2 s, a crash
            // at 10 s is penalised, one at 11 s is ignored and one at 12 s counts. Because the
            // timer starts at 0, crashes in the first 2 s are ignored too.
            if ((GameManager.Instance.ElapsedTime >= (_lastCrashTime + nextPenalityTimeForCrash)))
            {
                _lastCrashTime = GameManager.Instance.ElapsedTime;
                DecreasePoints(ComfortPointsType.Crash);
            }
        }

        /// <summary>
        /// Adds the x value for the given type and shows a green message; Braking, Crash and
        /// DoubleLine have no reward and only get the clamp.
        /// </summary>
        public void IncreasePoints(ComfortPointsType type, float multipler = 1f)
        {
            switch (type)
            {
                case ComfortPointsType.Doors:
                    currentPoints += doorsPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Closed doors", bonusStyle);
                    break;
                case ComfortPointsType.Crossroad:
                    currentPoints += crossroadPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Green lights", bonusStyle);
                    break;
                case ComfortPointsType.Speed:
                    currentPoints += speedPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Good speed", bonusStyle);
                    break;
                case ComfortPointsType.Sign:
                    currentPoints += signPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Road sign", bonusStyle);
                    break;
                case ComfortPointsType.Waypoint:
                    currentPoints += waypointPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("On time", bonusStyle);
                    break;
                case ComfortPointsType.Seatbelt:
                    currentPoints += seatbeltPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Seatbelt", bonusStyle);
                    // The granted flags record that this check has been scored, whether as a bonus
                    // here or as a penalty in DecreasePoints.
                    SeatbeltBonusGranted = true;
                    break;
                case ComfortPointsType.HeadLights:
                    currentPoints += headLightsPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Headlights", bonusStyle);
                    HeadLightsBonusGranted = true;
                    break;
                case ComfortPointsType.Wipers:
                    currentPoints += wipersPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Wipers", bonusStyle);
                    WipersBonusGranted = true;
                    break;
                case ComfortPointsType.Blinkers:
                    currentPoints += blinkersPoints.x * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Blinkers", bonusStyle);
                    break;
                default:
                    break;
            }
            // The score never exceeds maxPoints; from 990 with a max of 1000, a 40-point bonus
            // leaves 1000.
            currentPoints = Mathf.Min(maxPoints, currentPoints);
        }

        public void DecreasePoints(ComfortPointsType type, float multipler = 1f)
        {
            switch (type)
            {
                case ComfortPointsType.Doors:
                    currentPoints += doorsPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Doors not closed", penalityStyle);
                    break;
                case ComfortPointsType.Crossroad:
                    currentPoints += crossroadPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Red lights", penalityStyle);
                    break;
                case ComfortPointsType.Speed:
                    currentPoints += speedPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Driving too fast", penalityStyle);
                    break;
                case ComfortPointsType.Sign:
                    currentPoints += signPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Missed road sign", penalityStyle);
                    break;
                case ComfortPointsType.Braking:
                    if (!trackBraking)
                    {
                        return;
                    }
                    currentPoints += brakingPoints * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Too rapid braking", penalityStyle);
                    break;
                case ComfortPointsType.Crash:
                    currentPoints += crashPoints;
                    MessageDisplayManager.Instance.DisplayMessage("Crash", penalityStyle);
                    break;
                case ComfortPointsType.Waypoint:
                    MessageDisplayManager.Instance.DisplayMessage("Late", penalityStyle);
                    // Only this penalty is truncated to an integer: -10 × 1.25 = -12.5 becomes
                    // -12.
                    currentPoints += (int)(waypointPoints.y * multipler);
                    break;
                case ComfortPointsType.Seatbelt:
                    currentPoints += seatbeltPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Seatbelt", penalityStyle);
                    SeatbeltBonusGranted = true;
                    break;
                case ComfortPointsType.HeadLights:
                    currentPoints += headLightsPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Headlights", penalityStyle);
                    HeadLightsBonusGranted = true;
                    break;
                case ComfortPointsType.Wipers:
                    currentPoints += wipersPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Wipers", penalityStyle);
                    WipersBonusGranted = true;
                    break;
                case ComfortPointsType.Blinkers:
                    currentPoints += blinkersPoints.y * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Blinkers", penalityStyle);
                    break;
                case ComfortPointsType.DoubleLine:
                    currentPoints += doubleLinePoints * multipler;
                    MessageDisplayManager.Instance.DisplayMessage("Double line", penalityStyle);
                    break;
                default:
                    break;
            }
            // Reaching minPoints fails the run. From 500, twelve crashes at -40 leave 20 and the
            // thirteenth drops to -20, clamped to 0, which ends the game as Failed.
            currentPoints = Mathf.Max(minPoints, currentPoints);
            if (currentPoints <= minPoints)
            {
                GameManager.Instance.PlayEndGameAnimation(GameResult.Failed);
            }
        }


        /// <summary>
        /// Hides the listed HUD objects during a cutscene and shows them otherwise; null entries
        /// are skipped.
        /// </summary>
        void SetupHUDForCutscene(bool isCutscene)
        {
            for (int i = 0; i < objectsToDisableOnCutScene.Length; i++)
            {
                if (objectsToDisableOnCutScene[i] != null)
                {
                    objectsToDisableOnCutScene[i].SetActive(!isCutscene);
                }
            }
        }

        public void StartBussStopCutscene()
        {
            StartCoroutine(BusStopCutScene());
        }

        /// <summary>
        /// Turns the camera toward the stop, activates the next stop and hides the HUD for 5 s. It
        /// ends the game if every waypoint is visited, otherwise restores the camera and HUD and
        /// re-shows the door button. The active waypoint must be a BusStop, or the cast throws.
        /// </summary>
        private IEnumerator BusStopCutScene()
        {
            // Change the camera to fixed and set the angle to the direction of the stop
            if (CameraSettingsManager.Instance.CurrentCamType == ParkingGame.Cameras.CameraType.Outside)
            {
                CameraSettingsManager.Instance.SetCameraForBusStop();
            }
            else
            {
                CameraFreeMove.Instance.cabinCamera.angleY = 90f;
            }

            var busStop = (BusStop)WaypointManager.Instance.ActiveWaypoint;

            busStop.ActivateNextBusStop();
            SetupHUDForCutscene(true);
            yield return new WaitForSeconds(5f);

            if (WaypointManager.Instance.VisitedAll)
            {
                // On the last stop the HUD stays hidden, the end animation plays and the engine
                // stops; the rest of the coroutine is skipped.
                GameManager.Instance.PlayEndGameAnimation();
                GameManager.Instance.Vehicle.StopEngine();
                yield break;
            }

            // Restore camera
            if (CameraSettingsManager.Instance.CurrentCamType == ParkingGame.Cameras.CameraType.Outside)
            {
                CameraSettingsManager.Instance.ForceCameraPosition(CameraSettingsManager.Instance.LastOutsideCameraSettings);
            }
            else
            {
                CameraFreeMove.Instance.cabinCamera.angleY = 0f;
            }

            // The extra second lets the camera settle before the HUD returns.
            yield return new WaitForSeconds(1f);
            SetupHUDForCutscene(false);
            busStop.ResetTargeTime();

            ChangeDoorButton.gameObject.SetActive(true);
        }
    }
}
