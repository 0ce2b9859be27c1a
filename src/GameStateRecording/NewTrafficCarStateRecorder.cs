/*
 * Records a traffic car on two tracks and plays it back during a time rewind. The inherited
 * interval recorder samples its pose, velocities and wheel rotations into a fixed ring of records.
 * ValueChangeTracker entries hold its discrete behaviour flags and route data, each added only
 * when a value differs from the last one seen. On playback, SetFrame first restores those flags
 * and the route from the trackers, then lets the base interpolate the pose between records.
 * StopRewind cuts all trackers at the rewind time and re-reads the last-seen fields from the
 * behaviour, so change detection goes on from the restored state. InitObject must run before
 * InitVariables, because InitVariables writes the time 0 baseline into trackers that InitObject
 * creates.
 */
using System.Collections.Generic;
using ParkingGame.Traffic_v2;
using UnityEngine;
using ParkingGame;

namespace GameStateRecording
{
    public class NewTrafficCarStateRecorder : IntervalFrameRecorder<NewTrafficCarStateRecord>
    {
        /// <summary>
        /// Holds the record ring and every tracker; it is replaced only when InitObject sees no
        /// state or a new buffer length.
        /// </summary>
        private NewTrafficCarState _trafficCarState;
        /// <summary>
        /// The _last… fields and the other plain fields mirror the value last written to each
        /// tracker; RecordFrameContinuous compares them with the behaviour to find changes.
        /// </summary>
        private bool _lastCrashed;
        private bool _lastTriggered;
        private bool _lastWaitingOnCrossroad;
        private bool _lastOnCrossroad;
        private bool _isCarActive;
        private bool _initialized;
        private bool _braking;
        private bool _sign;
        private bool _checkForSign;
        private float _signTime;

        //Wrapper variables:
        private List<TrafficPointData> _currentRoute;

        private int _lastPathGroup;
        private int _lastCrossroadDecisionIndex;
        private int _lastNextCrosroadDirection;
        private TrafficCrossing _lastCrossing;
        private SpawnPoint _startSpawnPoint;
        private TrafficRoute _startRoute;
        private TrafficLineGroup _currentGroup;
        private TrafficCarBehaviour _carBehaviour;
        private TrafficCarVisualUpdate _carVisual;
        private Direction _currentDirection;
        private GameObject _carObject;
        public override IObjectState ObjectState => _trafficCarState;
        public override NewTrafficCarStateRecord[] Records => _trafficCarState.records;
    
        /// <summary>
        /// The car itself is the first child; both components are read from it once, and later code
        /// uses them without re-fetching.
        /// </summary>
        protected override void Awake()
        {
            _carObject = transform.GetChild(0).gameObject;
            _carBehaviour = _carObject.GetComponent<TrafficCarBehaviour>();
            _carVisual = _carObject.GetComponent<TrafficCarVisualUpdate>();
        }
        
        private void OnEnable()
        {
            // Only registers while recording is enabled. Deregistration in OnDisable is not
            // conditional, so it also runs for a recorder that was never registered.
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                GameStateRecorder.Instance.RegisterRecorder(this);
            }
        }

        private void OnDisable()
        {
            if (GameStateRecorder.Instance != null)
            {
                GameStateRecorder.Instance.DeregisterRecorder(this);
            }
            // Disabling the object wipes its recorded history.
            RestartClear();
        }

        public override void InitObject(float bufferLengthSeconds)
        {
            // Rebuilding only on a new buffer length keeps history across repeated calls with the
            // same length. BufferLengthSeconds is read after base.InitObject, so the ring size
            // uses the new value. Example: 30 s with recordInterval 0.1 gives CeilToInt(300) = 300
            // records.
            if (_trafficCarState == null || BufferLengthSeconds != bufferLengthSeconds)
            {
                base.InitObject(bufferLengthSeconds);
                _trafficCarState = new NewTrafficCarState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval), 4);
                CreateValueTrackers();
            }
        }

        public override void RecordFrame(float time)
        {
            if (_carBehaviour != null)
            {
                // Pose samples are taken only for an active, initialized car. Change tracking runs
                // whenever the behaviour exists, so the moment the car becomes active is still
                // caught.
                if (_isCarActive && _initialized)
                {
                    base.RecordFrame(time);
                }
                RecordFrameContinuous(time);
            }
        }

        public override void SetFrame(float time)
        {
            // Parameters go first: they can deactivate the object or clear Initialized, and
            // SetObjectState then skips the pose.
            SetVehicleParamsState(time);
            base.SetFrame(time);
        }

        public override void StartRewind(float time)
        {
            base.StartRewind(time);
            // Stores any change since the last recorded frame before playback starts to overwrite
            // the behaviour.
            RecordFrameContinuous(time);
        }

        public void RestartClear()
        {
            Reset();
            if (_trafficCarState != null)
            {
                _trafficCarState.Clear();
            }
        }

        public override void StopRewind(float time)
        {
            // Activity at the rewind time is read from the tracker before the trackers are cut.
            _carObject.SetActive(_trafficCarState.carActive.GetValue(time));
            _isCarActive = _trafficCarState.carActive.GetValue(time);
            _initialized = _carBehaviour.Initialized;

            TrafficManager.Instance.UpdateVehicleStatus(_carBehaviour, _isCarActive);
            
            // Each tracker drops its entries after the rewind time, so recording resumes from
            // there without stale future changes.
            _trafficCarState.crashedChanges.RemoveToTime(time);
            _trafficCarState.triggeredChanges.RemoveToTime(time);
            _trafficCarState.currentRoute.RemoveToTime(time);
            _trafficCarState.currentPathGroupChanges.RemoveToTime(time);
            _trafficCarState.currentCrossRoadDecisionIndexChanges.RemoveToTime(time);
            _trafficCarState.waitingOnCrossRoadChanges.RemoveToTime(time);
            _trafficCarState.onCrossroadChanges.RemoveToTime(time);
            _trafficCarState.nextCrossroadDirectionChanges.RemoveToTime(time);
            _trafficCarState.currentTrafficCrossing.RemoveToTime(time);
            _trafficCarState.carActive.RemoveToTime(time);
            _trafficCarState.initialized.RemoveToTime(time);
            _trafficCarState.breaking.RemoveToTime(time);
            _trafficCarState.startRoute.RemoveToTime(time);
            _trafficCarState.startSpawnPoint.RemoveToTime(time);
            _trafficCarState.currentGroup.RemoveToTime(time);
            _trafficCarState.turnDirection.RemoveToTime(time);
            _trafficCarState.sign.RemoveToTime(time);
            _trafficCarState.checkForSign.RemoveToTime(time);
            _trafficCarState.signTime.RemoveToTime(time);

            // Mirrors are refreshed from the behaviour, which SetFrame has set to the rewound
            // state, so the next RecordFrameContinuous does not record them again as changes.
            if (_isCarActive)
            {
                _lastCrashed = _carBehaviour.Crashed;
                _lastWaitingOnCrossroad = _carBehaviour.WaitingOnCrossroad;
                _lastOnCrossroad = _carBehaviour.OnCrossroad;
                _lastTriggered = _carBehaviour.Triggered;
                // The route comes from the tracker rather than the behaviour, and the behaviour
                // gets its own copy, so later edits to its route leave the stored list unchanged.
                _currentRoute = _trafficCarState.currentRoute.GetValue(time);
                _carBehaviour.Route = CopyList(_currentRoute);
                _lastPathGroup = _carBehaviour.RouteWrapper.currentGroupOnPath;
                _lastCrossroadDecisionIndex = _carBehaviour.LastDecisionIndex;
                _lastNextCrosroadDirection = _carBehaviour.RouteWrapper.nextCrossroadDirection;
                _braking = _carBehaviour.Braking;
                _currentDirection = _carBehaviour.CarTurnDirection;
                _lastCrossing = _carBehaviour.RouteWrapper.lastCrossing;
                _sign = _carBehaviour.Sign;
                _checkForSign = _carBehaviour.CheckForSign;
                _signTime = _carBehaviour.SignTime;

                // The behaviour is only re-initialised when it was initialized at the rewind time.
                if (_initialized)
                {
                    _carBehaviour.InitAfterTimeRewind();
                }
            }
        }
        /// <summary>
        /// Shallow copy: a new list holding the same elements in the same order.
        /// </summary>
        private List<TrafficPointData> CopyList(List<TrafficPointData> toCopy)
        {
            var newList = new List<TrafficPointData>();
            for (var index = 0; index < toCopy.Count; index++)
            {
                newList.Add(toCopy[index]);
            }

            return newList;
        }

        /// <summary>
        /// Created records used for tracking changes that occure outside of Fixed Update.
        /// </summary>
        private void CreateValueTrackers()
        {
            _trafficCarState.waitingOnCrossRoadChanges = new ValueChangeTracker<bool>();
            _trafficCarState.onCrossroadChanges = new ValueChangeTracker<bool>();
            _trafficCarState.crashedChanges = new ValueChangeTracker<bool>();
            _trafficCarState.triggeredChanges = new ValueChangeTracker<bool>();
            _trafficCarState.currentRoute = new ValueChangeTracker<List<TrafficPointData>>();
            _trafficCarState.currentPathGroupChanges = new ValueChangeTracker<int>();
            _trafficCarState.currentCrossRoadDecisionIndexChanges = new ValueChangeTracker<int>();
            _trafficCarState.nextCrossroadDirectionChanges = new ValueChangeTracker<int>();
            _trafficCarState.currentTrafficCrossing = new ValueChangeTracker<TrafficCrossing>();
            _trafficCarState.carActive = new ValueChangeTracker<bool>();
            _trafficCarState.initialized = new ValueChangeTracker<bool>();
            _trafficCarState.breaking = new ValueChangeTracker<bool>();
            _trafficCarState.startSpawnPoint = new ValueChangeTracker<SpawnPoint>();
            _trafficCarState.startRoute = new ValueChangeTracker<TrafficRoute>();
            _trafficCarState.currentGroup = new ValueChangeTracker<TrafficLineGroup>();
            _trafficCarState.turnDirection = new ValueChangeTracker<Direction>();
            _trafficCarState.currentCrossing = new ValueChangeTracker<TrafficCrossing>();
            _trafficCarState.sign = new ValueChangeTracker<bool>();
            _trafficCarState.checkForSign = new ValueChangeTracker<bool>();
            _trafficCarState.signTime = new ValueChangeTracker<float>();
        }
        
        /// <summary>
        /// Init the class changble variables based on the gameObjects values.
        /// </summary>
        public void InitVariables()
        {
            // Without a behaviour nothing is seeded, and the trackers stay empty.
            if (_carBehaviour != null)
            {
                _lastOnCrossroad = _carBehaviour.OnCrossroad;
                _lastWaitingOnCrossroad = _carBehaviour.WaitingOnCrossroad;
                _lastCrashed = _carBehaviour.Crashed;
                _lastTriggered = _carBehaviour.Triggered;
                // Route, path group, next direction, crossing, spawn point, start route, group and
                // turn direction get fixed defaults instead of being read from the car. The first
                // RecordFrameContinuous then records the real values as changes whenever they
                // differ.
                _currentRoute = new List<TrafficPointData>();
                _lastPathGroup = 0;
                _lastCrossroadDecisionIndex = _carBehaviour.LastDecisionIndex;
                _lastNextCrosroadDirection = -1;
                _lastCrossing = null;
                _isCarActive = _carObject.activeSelf;
                _initialized = _carBehaviour.Initialized;
                _braking = _carBehaviour.Braking;
                _currentDirection = Direction.None;
                _sign = _carBehaviour.Sign;
                _checkForSign = _carBehaviour.CheckForSign;
                _signTime = _carBehaviour.SignTime;

                _startSpawnPoint = null;
                _startRoute = null;
                _currentGroup = null;

                // Every tracker gets an entry at time 0, giving GetValue a baseline for any time
                // after it.
                _trafficCarState.waitingOnCrossRoadChanges.AddChange(0.0f, _lastWaitingOnCrossroad);
                _trafficCarState.onCrossroadChanges.AddChange(0.0f, _lastOnCrossroad);
                _trafficCarState.crashedChanges.AddChange(0.0f, _lastCrashed);
                _trafficCarState.triggeredChanges.AddChange(0.0f, _lastTriggered);
                _trafficCarState.currentRoute.AddChange(0.0f, _currentRoute);
                _trafficCarState.currentPathGroupChanges.AddChange(0.0f, _lastPathGroup);
                _trafficCarState.currentCrossRoadDecisionIndexChanges.AddChange(0.0f, _lastCrossroadDecisionIndex);
                _trafficCarState.nextCrossroadDirectionChanges.AddChange(0.0f, _lastNextCrosroadDirection);
                _trafficCarState.currentTrafficCrossing.AddChange(0.0f, _lastCrossing);
                _trafficCarState.carActive.AddChange(0.0f, _isCarActive);
                _trafficCarState.initialized.AddChange(0.0f, _initialized);
                _trafficCarState.startSpawnPoint.AddChange(0.0f, _startSpawnPoint);
                _trafficCarState.startRoute.AddChange(0.0f, _startRoute);
                _trafficCarState.currentGroup.AddChange(0.0f, _currentGroup);
                _trafficCarState.turnDirection.AddChange(0.0f, _currentDirection);
                _trafficCarState.breaking.AddChange(0.0f, _braking);
                _trafficCarState.sign.AddChange(0.0f, _sign);
                _trafficCarState.checkForSign.AddChange(0.0f, _checkForSign);
                _trafficCarState.signTime.AddChange(0.0f, _signTime);
            }
        }
        
        protected override void SetObjectState(NewTrafficCarStateRecord record, NewTrafficCarStateRecord recordNext, float interpolationProgress)
        {
            // An inactive or uninitialized car keeps its current pose.
            if (!_carObject.activeSelf || !_carBehaviour.Initialized)
            {
                return;
            }

            // Quaternion components are stored as separate floats and rebuilt here.
            Quaternion rotation = new Quaternion(record.carRotationX, record.carRotationY, record.carRotationZ, record.carRotationW);
            Vector3 position = new Vector3(record.carPositionX, record.carPositionY, record.carPositionZ);

            Quaternion[] wheelsRotations = new Quaternion[4];
            for (int i = 0; i < 4; i++)
            {
                wheelsRotations[i] = new Quaternion(record.wheelsRotationsX[i], record.wheelsRotationsY[i], record.wheelsRotationsZ[i], record.wheelsRotationsW[i]);
            }

            // Without a following record, the earlier record is applied unchanged.
            if (recordNext != null)
            {
                Quaternion nextRotation = new Quaternion(recordNext.carRotationX, recordNext.carRotationY, recordNext.carRotationZ, recordNext.carRotationW);
                Vector3 nextPosition = new Vector3(recordNext.carPositionX, recordNext.carPositionY, recordNext.carPositionZ);
                Quaternion[] nextWheelsRotations = new Quaternion[4];
                for (int i = 0; i < 4; i++)
                {
                    nextWheelsRotations[i] = new Quaternion(recordNext.wheelsRotationsX[i], recordNext.wheelsRotationsY[i], recordNext.wheelsRotationsZ[i], recordNext.wheelsRotationsW[i]);
                }

                // Inerpolate wheelsRotations between previous wheels rotations and next wheels rotations.
                for (int i = 0; i < 4; i++)
                {
                    wheelsRotations[i] = Quaternion.Slerp(wheelsRotations[i], nextWheelsRotations[i], interpolationProgress);
                }

                // Position and body rotation use Lerp, wheels use Slerp. Example: x from 10 to 14
                // at progress 0.25 gives 11.
                position = Vector3.Lerp(position, nextPosition, interpolationProgress);
                rotation = Quaternion.Lerp(rotation, nextRotation, interpolationProgress);
            }
            
            _carBehaviour.CarTransform.position = position;
            _carBehaviour.CarTransform.rotation = rotation;           
            
            _carVisual.wheelTransforms[0].localRotation = wheelsRotations[0];
            _carVisual.wheelTransforms[1].localRotation = wheelsRotations[1];
            _carVisual.wheelTransforms[2].localRotation = wheelsRotations[2];
            _carVisual.wheelTransforms[3].localRotation = wheelsRotations[3];
            

            // Velocities are taken from the earlier record only, not interpolated.
            _carBehaviour.CarRigidbody.velocity = new Vector3(record.velocityX, record.velocityY, record.velocityZ);
            _carBehaviour.CarRigidbody.angularVelocity = new Vector3(record.angularVelocityX, record.angularVelocityY, record.angularVelocityZ);
        }
        
        /// <summary>
        /// Sets the vehicle state variables to the values recorded for the given time.
        /// </summary>
        /// <param name="time"></param>
        private void SetVehicleParamsState(float time)
        {
            // Activity is restored before the other flags, the same order RecordFrameContinuous
            // records them in.
            _carObject.SetActive(_trafficCarState.carActive.GetValue(time));
            _carBehaviour.Initialized = _trafficCarState.initialized.GetValue(time);
            _carBehaviour.WaitingOnCrossroad = _trafficCarState.waitingOnCrossRoadChanges.GetValue(time);
            _carBehaviour.OnCrossroad = _trafficCarState.onCrossroadChanges.GetValue(time);
            // Being on the crossroad overrides waiting on it, so a rewound car is never both.
            if (_carBehaviour.OnCrossroad)
            {
                _carBehaviour.WaitingOnCrossroad = false;
            }
            _carBehaviour.Crashed = _trafficCarState.crashedChanges.GetValue(time);
            _carBehaviour.Triggered = _trafficCarState.triggeredChanges.GetValue(time);
            _carBehaviour.LastDecisionIndex = _trafficCarState.currentCrossRoadDecisionIndexChanges.GetValue(time);
            _carBehaviour.Braking = _trafficCarState.breaking.GetValue(time);
            _carBehaviour.CarTurnDirection = _trafficCarState.turnDirection.GetValue(time);
            _carBehaviour.Sign = _trafficCarState.sign.GetValue(time);
            _carBehaviour.CheckForSign = _trafficCarState.checkForSign.GetValue(time);
            _carBehaviour.SignTime = _trafficCarState.signTime.GetValue(time);
            // Without a route wrapper only the behaviour flags are restored.
            if (_carBehaviour.RouteWrapper == null)
            {
                return;
            }
            var route = _trafficCarState.currentRoute.GetValue(time);
            if (route != null)
            {
                // An empty route leaves the wrapper's route as it was but still updates its group,
                // direction and crossing.
                if (route.Count > 0)
                {
                    // The wrapper is rebuilt from the last point of the recorded route together
                    // with the group recorded at that time.
                    _carBehaviour.RouteWrapper.InitRoute(route[route.Count - 1], _trafficCarState.currentGroup.GetValue(time));
                }
                _carBehaviour.RouteWrapper.currentGroupOnPath = _trafficCarState.currentPathGroupChanges.GetValue(time);
                _carBehaviour.RouteWrapper.nextCrossroadDirection = _trafficCarState.nextCrossroadDirectionChanges.GetValue(time);
                _carBehaviour.RouteWrapper.lastCrossing = _trafficCarState.currentTrafficCrossing.GetValue(time);

                // Exact type test: subclasses of RouteWrapperTraffic_v2 do not get the start spawn
                // point and route restored.
                if (_carBehaviour.RouteWrapper.GetType() == typeof(RouteWrapperTraffic_v2))
                {
                    RouteWrapperTraffic_v2 wrapper = (RouteWrapperTraffic_v2)_carBehaviour.RouteWrapper;
                    wrapper.StartingSpawnPoint = _trafficCarState.startSpawnPoint.GetValue(time);
                    wrapper.StartingTrafficRoute = _trafficCarState.startRoute.GetValue(time);
                }
            }
        }

        protected override void SetRecordValue(float time, ref NewTrafficCarStateRecord record)
        {
            // Each sample takes the car position, body rotation, both velocities and the four
            // wheel transforms, matching the four wheel rotations SetObjectState reads back.
            record.SetRecordValue(
                time,
                _carBehaviour.CarPosition,
                _carBehaviour.CarTransform.rotation,
                _carBehaviour.CarRigidbody.velocity,
                _carBehaviour.CarRigidbody.angularVelocity,
                new[] {_carVisual.wheelTransforms[0], _carVisual.wheelTransforms[1], _carVisual.wheelTransforms[2], _carVisual.wheelTransforms[3]});
        }
        
        /// <summary>
        /// Checks for the change of variable values and if found saves it in the appropriate ValueChangeTracker.
        /// </summary>
        /// <param name="time"> Time at which check this frame. </param>
        private void RecordFrameContinuous(float time)
        {
            // Activity and initialization are checked even for an inactive car; all other values
            // are tracked only while it is active.
            if (_isCarActive != _carObject.activeSelf)
            {
                _isCarActive = _carObject.activeSelf;
                _trafficCarState.carActive.AddChange(time, _isCarActive);
                
                if (_isCarActive)
                {
                    // A forced sample is stored at the exact moment the car reappears.
                    RecordFrameAtInterval(time, force: true);    // forceAdd to make sure interpolation between states is correct.
                }
            }    
            if (_initialized != _carBehaviour.Initialized)
            {
                _initialized = _carBehaviour.Initialized;
                _trafficCarState.initialized.AddChange(time, _initialized);
            }
            
            if (!_carObject.activeSelf)
            {
                return;
            }
            if (_lastCrashed != _carBehaviour.Crashed)
            {
                _lastCrashed = _carBehaviour.Crashed;
                _trafficCarState.crashedChanges.AddChange(time, _lastCrashed);
            }
            if (_braking != _carBehaviour.Braking)
            {
                _braking = _carBehaviour.Braking;
                _trafficCarState.breaking.AddChange(time, _braking);
            }
            if (_lastTriggered != _carBehaviour.Triggered)
            {
                _lastTriggered = _carBehaviour.Triggered;
                _trafficCarState.triggeredChanges.AddChange(time, _lastTriggered);
            }
            // Only lengths, first elements and the elements at the current route's last index are
            // compared. Example: [A,B,C] against [A,B,D] is recorded, while a change only in the
            // middle at the same length is not.
            if (_currentRoute.Count != _carBehaviour.Route.Count || 
                (_carBehaviour.Route.Count > 0 && _currentRoute.Count > 0 && _currentRoute[0] != _carBehaviour.Route[0]) ||
                (_carBehaviour.Route.Count > 0 && _currentRoute.Count > 0 && _currentRoute[_currentRoute.Count - 1] != _carBehaviour.Route[_currentRoute.Count - 1]))
            {
                // A copy is stored, so later edits to the behaviour's list do not rewrite the
                // recorded history.
                _currentRoute = CopyList(_carBehaviour.Route);
                _trafficCarState.currentRoute.AddChange(time, _currentRoute);
                if (_currentRoute.Count == 0)
                {
                    Debug.LogWarning("aaaa", this);
                }
            }
            if (_lastPathGroup != _carBehaviour.RouteWrapper.currentGroupOnPath)
            {
                _lastPathGroup = _carBehaviour.RouteWrapper.currentGroupOnPath;
                _trafficCarState.currentPathGroupChanges.AddChange(time, _lastPathGroup);
            }
            if (_lastCrossroadDecisionIndex != _carBehaviour.LastDecisionIndex)
            {
                _lastCrossroadDecisionIndex = _carBehaviour.LastDecisionIndex;
                _trafficCarState.currentCrossRoadDecisionIndexChanges.AddChange(time, _lastCrossroadDecisionIndex);
            }
            if (_lastOnCrossroad != _carBehaviour.OnCrossroad)
            {
                _lastOnCrossroad = _carBehaviour.OnCrossroad;
                _trafficCarState.onCrossroadChanges.AddChange(time, _lastOnCrossroad);
            }
            if (_lastWaitingOnCrossroad != _carBehaviour.WaitingOnCrossroad)
            {
                _lastWaitingOnCrossroad = _carBehaviour.WaitingOnCrossroad;
                _trafficCarState.waitingOnCrossRoadChanges.AddChange(time, _lastWaitingOnCrossroad);
            }
            if (_lastNextCrosroadDirection != _carBehaviour.RouteWrapper.nextCrossroadDirection)
            {
                _lastNextCrosroadDirection = _carBehaviour.RouteWrapper.nextCrossroadDirection;
                _trafficCarState.nextCrossroadDirectionChanges.AddChange(time, _lastNextCrosroadDirection);
            }
            // Reference comparison: a different crossing object counts as a change.
            if (_lastCrossing != _carBehaviour.RouteWrapper.lastCrossing)
            {
                _lastCrossing = _carBehaviour.RouteWrapper.lastCrossing;
                _trafficCarState.currentTrafficCrossing.AddChange(time, _lastCrossing);
            }

            if (_currentDirection != _carBehaviour.CarTurnDirection)
            {
                _currentDirection = _carBehaviour.CarTurnDirection;
                _trafficCarState.turnDirection.AddChange(time, _currentDirection);
            }

            if (_braking != _carBehaviour.Braking)
            {
                _braking = _carBehaviour.Braking;
                _trafficCarState.breaking.AddChange(time, _braking);
            }
            
            if (_sign != _carBehaviour.Sign)
            {
                _sign = _carBehaviour.Sign;
                _trafficCarState.sign.AddChange(time, _sign);
            }
            if (_checkForSign != _carBehaviour.CheckForSign)
            {
                _checkForSign = _carBehaviour.CheckForSign;
                _trafficCarState.checkForSign.AddChange(time, _checkForSign);
            }
            // Exact float comparison, so any change to the sign time adds an entry.
            if (_signTime != _carBehaviour.SignTime)
            {
                _signTime = _carBehaviour.SignTime;
                _trafficCarState.signTime.AddChange(time, _signTime);
            }
            // Start spawn point, start route and group exist only on this wrapper type. For other
            // wrappers these mirrors keep their values and nothing is recorded.
            if (_carBehaviour.RouteWrapper.GetType() == typeof(RouteWrapperTraffic_v2))
            {
                RouteWrapperTraffic_v2 wrapper = (RouteWrapperTraffic_v2)_carBehaviour.RouteWrapper;
                
                if (_startSpawnPoint != wrapper.StartingSpawnPoint)
                {
                    _startSpawnPoint = wrapper.StartingSpawnPoint;
                    _trafficCarState.startSpawnPoint.AddChange(time, _startSpawnPoint);
                }
                if (_startRoute != wrapper.StartingTrafficRoute)
                {
                    _startRoute = wrapper.StartingTrafficRoute;
                    _trafficCarState.startRoute.AddChange(time, _startRoute);
                }
                if (_currentGroup != wrapper.currentGroup)
                {
                    _currentGroup = wrapper.currentGroup;
                    _trafficCarState.currentGroup.AddChange(time, _currentGroup);
                }
            }
        }
    }
}
