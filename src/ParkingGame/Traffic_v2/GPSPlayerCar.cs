/*
 * Scores the player's driving through ComfortPoints: crossroad lights and turn signals, hard
 * braking, seatbelt, headlights, speed and double-line crossings. The crossroad checks work as a
 * pair. OnTriggerEnter stores the incoming side in enterSide and the light verdict in
 * _enteredOnRed. OnTriggerExit compares them with the side the car leaves by, and
 * TrafficGPS.isPlayerOnCrossroad makes repeated or overlapping triggers count once. FixedUpdate
 * refreshes playerSpeed, which Update reads for the speed rules, and tracks braking. Most
 * penalties store GameManager.ElapsedTime timestamps as cooldowns, so a continuing fault costs at
 * most one point per configured interval.
 */
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using ParkingGame.Traffic_v2;
using UnityEngine;
using Random = UnityEngine.Random;


namespace ParkingGame.Traffic_v2 {
    public class GPSPlayerCar : MonoBehaviour {
        /// <summary>
        /// Absolute vehicle velocity scaled by GameManager.unitToKm; written each FixedUpdate and
        /// read by Update for the speed rules and by the braking check.
        /// </summary>
        public float playerSpeed = 0f;

        private int _layerIndex = 0;
        private Transform _transform;
        private CarController _carController;
        private Car _car;
        private Axles _axles;
        private int _doubleLineLayerIndex;
        private string _layerName = "Crossroad";
        /// <summary>
        /// -1 when no light applied at the last crossroad entry, 1 when it was entered on Red or
        /// YellowAndRed, 0 on any other light; reset whenever the recorder changes state.
        /// </summary>
        private int _enteredOnRed = -1;
        private CrossroadSide enterSide;
        private CrossroadSide exitSide;
        private bool _rainSystem = false;

        

        void Awake() {
            _layerIndex = UnityEngine.LayerMask.NameToLayer(_layerName);
            _transform = transform;
            _carController = GetComponent<CarController>();
            _axles = GetComponent<Axles>();
            _doubleLineLayerIndex = UnityEngine.LayerMask.NameToLayer("LinesPassingNotAllowed");
            _car = GetComponent<Car>();
            // Removed again in OnDestroy; the handler discards the red-light verdict on every
            // recorder state change.
            GameStateRecorder.Instance.StateChanged += HandleRecorderStateChanged;

        }

        private void OnDestroy() {
            if (GameStateRecorder.Instance != null) {
                GameStateRecorder.Instance.StateChanged -= HandleRecorderStateChanged;
            }
        }

        private void HandleRecorderStateChanged(GameStateRecorder.RecorderState state) {
            _enteredOnRed = -1;
        }

        

        void OnTriggerEnter(Collider other) {
            // Only the first crossroad collider counts, because the flag stays set until
            // OnTriggerExit clears it.
            if (TrafficGPS.Instance != null && !TrafficGPS.Instance.isPlayerOnCrossroad && other.gameObject.layer == _layerIndex) {
                TrafficGPS.Instance.isPlayerOnCrossroad = true;
                _enteredOnRed = -1;
                
                // With no closest GPS point the flag is still set, but enterSide keeps its
                // previous value and _enteredOnRed stays -1.
                if(TrafficGPS.Instance.ClosestPoint == null)
                    return;

                var closestGroup = TrafficManager.Instance.trafficGroups[TrafficGPS.Instance.ClosestPoint.groupId];

                if (closestGroup != null && closestGroup.crossing != null) {
                    enterSide = closestGroup.incomingSide;
                    // Always-green crossings leave _enteredOnRed at -1, so on exit they can earn
                    // the enterSide+1 reward but never the red-light penalty.
                    if (!closestGroup.crossing.allwaysGreen)
                    {
                        // lightsStates is indexed by the side's integer value, so its entries must
                        // follow the CrossroadSide order.
                        if (closestGroup.crossing.lightsStates[(int) enterSide] == (int) TrafficCrossing.LightState.Red ||
                            closestGroup.crossing.lightsStates[(int) enterSide] == (int) TrafficCrossing.LightState.YellowAndRed) {
                            _enteredOnRed = 1;
                        }
                        else {
                            _enteredOnRed = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the crossing axis closest to direction. On a tie the order Right, Top, Left,
        /// Bottom decides.
        /// </summary>
        private CrossroadSide GetSide(TrafficCrossing crossing, Vector3 direction) {
            // Example: for a unit direction equal to crossing.transform.forward, the dots are left
            // 0, right 0, forward 1 and backward -1, so Top wins.
            float dotLeft = Vector3.Dot(direction, -1 * crossing.transform.right);
            float dotRight = Vector3.Dot(direction, crossing.transform.right);
            float dotForward = Vector3.Dot(direction, crossing.transform.forward);
            float dotBackward = Vector3.Dot(direction, -1 * crossing.transform.forward);

            float maxDot = Mathf.Max(dotLeft, dotRight, dotForward, dotBackward);
            if (maxDot == dotRight) {
                return CrossroadSide.Right;
            }
            else {
                if (maxDot == dotForward) {
                    return CrossroadSide.Top;
                }
                else {
                    if (maxDot == dotLeft) {
                        return CrossroadSide.Left;
                    }
                    else {
                        return CrossroadSide.Bottom;
                    }
                }
            }
        }
        
        void OnTriggerExit(Collider other) {
            if (TrafficGPS.Instance != null && TrafficGPS.Instance.isPlayerOnCrossroad && other.gameObject.layer == _layerIndex) {
                TrafficGPS.Instance.isPlayerOnCrossroad = false;

                if (GameManager.Instance.Vehicle == null)
                    return;
                var vehicle = (Car) GameManager.Instance.Vehicle;

                var crossroad = other.gameObject.GetComponent<TrafficCrossing>();
                if(crossroad == null)
                    return;

                // The car's own forward at the moment it leaves the trigger decides the exit side,
                // so leaving at an angle picks whichever crossing axis is nearest.
                exitSide = GetSide(crossroad, _transform.forward);
                
                // && binds tighter than ||, so this reads as two cases. Either the exit is
                // enterSide+3 mod 4 with only the left blinker on, or it is enterSide+1 mod 4 with
                // only the right blinker on. Example: enterSide 1 and exitSide 0 give (1+3)%4 = 0,
                // which needs the left blinker alone.
                if (((int)enterSide + 3) % 4 == (int) exitSide && vehicle.LeftBlinkers &&
                    !vehicle.RightBlinkers || ((int)enterSide + 1) % 4 == (int) exitSide && !vehicle.LeftBlinkers &&
                    vehicle.RightBlinkers) {
                    ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Blinkers, 1f);
                }
                else {
                    // Every other case costs a point, except leaving at enterSide+2 mod 4 with
                    // both blinkers off; a blinker used there, or both blinkers on, is penalised.
                    if (!(((int)enterSide + 2) % 4 == (int) exitSide && !vehicle.LeftBlinkers &&
                        !vehicle.RightBlinkers)) {
                      ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Blinkers, 1f);
                    }
                                    
                }

                // Blinkers are cleared on every crossroad exit, so the next crossroad is judged
                // only on blinkers set after this point.
                vehicle.LeftBlinkers = false;
                vehicle.RightBlinkers = false;
                
                
                // The enterSide+1 exit is tested first, so it is rewarded even after entering on
                // red. With _enteredOnRed at -1 and any other exit, crossroad points do not
                // change.
                if (_enteredOnRed == 0 || ((int) enterSide + 1) % 4 == (int) exitSide ) {
                    ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Crossroad, 1f);
                } else if (_enteredOnRed == 1) {
                    ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Crossroad, 1f);
                }
            }
        }


        void FixedUpdate() {
            if (GameManager.Instance.Vehicle == null)
                return;
            // Abs turns a negative Velocity into a positive speed.
            playerSpeed = Mathf.Abs(GameManager.Instance.Vehicle.Velocity *
                                               GameManager.Instance.unitToKm);

            // playerSpeed is already updated here, so the speed rules in Update keep working when
            // braking is not tracked.
            if (!ComfortPoints.Instance.trackBraking)
                return;

            // Braking counts only above safeBrakingSpeed. _currentBrakingTime marks when the brake
            // went on, because the else branch keeps moving it to the current time while the brake
            // is off.
            if (_carController.brakeInput > 0 && playerSpeed > ComfortPoints.Instance.safeBrakingSpeed) {
                // The allowed time is read from the brakeTimeAllowed curve at the current speed.
                // It is read once per braking run unless contantCurveTimeCalculate asks for it on
                // every step.
                if (ComfortPoints.Instance.contantCurveTimeCalculate || !_calculatedTime) {
                    _timeLimit = ComfortPoints.Instance.brakeTimeAllowed.Evaluate(playerSpeed);
                    _calculatedTime = true;
                }

                // Example: brake applied at t=10 with a 2 s limit gives 0.5 at t=11 and 1 at t=12.
                // After a penalty _currentBrakingTime lies in the future, so the value clamps to 0
                // during the cooldown.
                ComfortPoints.Instance.CurrentBrakingValue =
                    Mathf.Clamp((GameManager.Instance.ElapsedTime - _currentBrakingTime) / _timeLimit, 0f, 1f);

                // When the limit is reached one point is lost, and the next penalty cannot come
                // before nextPenalityTimeForBrake plus another full _timeLimit.
                if (_currentBrakingTime + _timeLimit <= GameManager.Instance.ElapsedTime) {
                    ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Braking, 1f);
                    _currentBrakingTime = GameManager.Instance.ElapsedTime +
                                          ComfortPoints.Instance.nextPenalityTimeForBrake;
                }
            }
            else {
                // The state resets only after any penalty cooldown has passed, so briefly
                // releasing the brake does not cut the wait short.
                if (_currentBrakingTime < GameManager.Instance.ElapsedTime) {
                    ComfortPoints.Instance.CurrentBrakingValue = 0f;
                    _calculatedTime = false;
                    _currentBrakingTime = GameManager.Instance.ElapsedTime;
                }
            }
        }

        /// <summary>
        /// Timestamps compared against GameManager.ElapsedTime to space out repeated score changes.
        /// </summary>
        private float _currentBrakingTime;
        private bool _calculatedTime;
        private float _timeLimit;
        private float _nextPenalitySpeedTime;
        private float _nextRewardSpeedTime;
        private float _nextPenalitySeatbeltTime;
        private float _nextPenalityForDoubleLine;
        private float _nextPenalityForHeadlights;
        private float _nextPenalityForWipers;

        void Update() {
            if (GameManager.Instance.GameState != GameState.Playing)
                return;

            // This check and the headlight check compare the raw Velocity, unlike the speed rules
            // below, which use the absolute, scaled playerSpeed.
            if (!_car.Seatbelts && GameManager.Instance.Vehicle.Velocity > 1f && _nextPenalitySeatbeltTime <= GameManager.Instance.ElapsedTime) {
                ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Seatbelt, 1f);
                _nextPenalitySeatbeltTime = GameManager.Instance.ElapsedTime +
                                            ComfortPoints.Instance.nextPenalityTimeForSeatbelt;
            }
            
            if (_car.FrontLights == 0 && GameManager.Instance.Vehicle.Velocity > 1f && _nextPenalityForHeadlights <= GameManager.Instance.ElapsedTime) {
                ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.HeadLights, 1f);
                _nextPenalityForHeadlights = GameManager.Instance.ElapsedTime +
                                             ComfortPoints.Instance.nextPenalityTimeForHeadlights;
            }
            
            // The limit comes from the GPS start group when there is one, otherwise from
            // defaultSpeedLimit.
            var speedLimit = TrafficGPS.Instance.StartGroup != null ? TrafficGPS.Instance.StartGroup.maxAllowedSpeed : ComfortPoints.Instance.defaultSpeedLimit;
            if (playerSpeed > speedLimit) {
                // Speed above the limit but within allowedSpeedExced neither rewards nor
                // penalises, and leaves both speed timers unchanged.
                if (playerSpeed > speedLimit + ComfortPoints.Instance.allowedSpeedExced) {
                    _nextRewardSpeedTime = GameManager.Instance.ElapsedTime +
                                           ComfortPoints.Instance.nextRewardTimeForSpeed;
                    // _nextPenalitySpeedTime follows the clock while the car is at or under the
                    // limit, so allowedTimeForExceededSpeed acts as a grace period from that
                    // moment. Example: limit 50, tolerance 5, grace 3 s; driving 60 from t=20
                    // costs a point at t=23, and the next one at 23 plus nextPenalityTimeForSpeed
                    // plus 3.
                    if (_nextPenalitySpeedTime + ComfortPoints.Instance.allowedTimeForExceededSpeed <=
                        GameManager.Instance.ElapsedTime) {
                        ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Speed, 1f);
                        _nextPenalitySpeedTime = GameManager.Instance.ElapsedTime +
                                                 ComfortPoints.Instance.nextPenalityTimeForSpeed;
                    }
                }
            }
            else {

                if (_nextPenalitySpeedTime < GameManager.Instance.ElapsedTime) {
                    _nextPenalitySpeedTime = GameManager.Instance.ElapsedTime;
                }

                // Below 1 the reward wait restarts, so standing still earns nothing. A reward also
                // needs a speed above 3 and a positive nextRewardTimeForSpeed.
                if (playerSpeed < 1f) {
                    _nextRewardSpeedTime = GameManager.Instance.ElapsedTime +
                                           ComfortPoints.Instance.nextRewardTimeForSpeed;
                }

                if (ComfortPoints.Instance.nextRewardTimeForSpeed > 0 &&
                    _nextRewardSpeedTime <= GameManager.Instance.ElapsedTime && playerSpeed > 3f) {
                    ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Speed, 1f);
                    _nextRewardSpeedTime = GameManager.Instance.ElapsedTime +
                                           ComfortPoints.Instance.nextRewardTimeForSpeed;
                }
            }
            
            // The double-line check is skipped while its cooldown runs.
            if (_nextPenalityForDoubleLine > GameManager.Instance.ElapsedTime)
                return;

            // A wheel counts when its hitDown has a transform on the LinesPassingNotAllowed layer;
            // the first such wheel costs one point and ends the loop.
            for (int i = 0; i < _axles.allWheels.Length; i++) {
                if (_axles.allWheels[i].hitDown.transform != null &&
                    _axles.allWheels[i].hitDown.transform.gameObject.layer == _doubleLineLayerIndex) {
                    ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.DoubleLine, 1f);
                    _nextPenalityForDoubleLine = GameManager.Instance.ElapsedTime +
                                                 ComfortPoints.Instance.nextPenalityTimeForDoubleLine;
                    break;
                }
            }

        }

    }

}
