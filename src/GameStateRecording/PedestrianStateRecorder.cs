/*
 * Records a pedestrian in two ways: its pose at fixed intervals in the base class's record buffer,
 * and its behaviour and animator parameters as value-change trackers in PedestrianState. The
 * pedestrian lives on the first child object, whose active flag is itself tracked. Poses are
 * written and applied only while that child is active and its behaviour is initialized. Private
 * fields cache the last value sent to each tracker, and RecordFrameContinuous logs a change only
 * when the live value differs. The order of calls is InitObject, then InitVariables to seed time
 * 0, then RecordFrame each frame; a rewind runs StartRewind, SetFrame for each target time and
 * then StopRewind, which trims the trackers and resyncs the cache.
 */
using ParkingGame.Traffic_v2;
using UnityEngine;
using ParkingGame;

namespace GameStateRecording
{
    public class PedestrianStateRecorder : IntervalFrameRecorder<PedestrianStateRecord>
    {
        private PedestrianState _pedestrianState;

        /// <summary>
        /// Cache of the last values written to the matching trackers in PedestrianState; these
        /// decide whether RecordFrameContinuous adds a change.
        /// </summary>
        private bool _crashed;
        private bool _initialized;
        private bool _isActive;
        private float _velocity;
        private float _invisibleStartTime;
        private float _animationTime;
        private int _nextGroup;
        private int _animatorState;
        private TrafficLineGroup _currentGroup;
        private TrafficPointData _currentPoint;
        private TrafficPointData _nextPoint;

        private PedestrianBehaviour _pedestrianBehaviour;
        /// <summary>
        /// The first child of this object, which holds the PedestrianBehaviour; its active flag is
        /// what the isActive tracker records.
        /// </summary>
        private GameObject _object;

        public override IObjectState ObjectState => _pedestrianState;
        public override PedestrianStateRecord[] Records => _pedestrianState.records;

        protected override void Awake()
        {
            // Requires at least one child, because GetChild(0) throws otherwise.
            _object = transform.GetChild(0).gameObject;
            _pedestrianBehaviour = _object.GetComponent<PedestrianBehaviour>();
        }

        private void OnEnable()
        {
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
            RestartClear();
        }

        public override void InitObject(float bufferLengthSeconds)
        {
            // Rebuilds only on the first call or when the buffer length changed, and keeps the
            // existing data otherwise.
            if (_pedestrianState == null || BufferLengthSeconds != bufferLengthSeconds)
            {
                base.InitObject(bufferLengthSeconds);

                // One slot per recordInterval, rounded up; for example, a 20-second buffer at 0.25
                // gives exactly 80 slots.
                _pedestrianState = new PedestrianState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
                CreateValueTrackers();
            }
        }

        public override void RecordFrame(float time)
        {
            if (_pedestrianBehaviour != null)
            {
                // Interval pose records are skipped while the pedestrian is inactive or
                // uninitialized, but the parameter changes below are still checked.
                if (_isActive && _initialized)
                {
                    base.RecordFrame(time);
                }

                RecordFrameContinuous(time);
            }
        }

        public override void SetFrame(float time)
        {
            // Restores the active flag and Initialized first; SetObjectState writes a pose only
            // when both are set.
            SetPedestrianParamsState(time);

            base.SetFrame(time);
        }

        public override void StartRewind(float time)
        {
            base.StartRewind(time);

            // Flushes any parameter change made since the last frame, so the trackers are complete
            // before they are read back.
            RecordFrameContinuous(time);

            if (_pedestrianBehaviour != null)
            {
                _pedestrianBehaviour.OnStartTimeRewind();
            }
        }

        public void RestartClear()
        {
            Reset();
            if (_pedestrianState != null)
            {
                _pedestrianState.Clear();
            }
        }

        public override void StopRewind(float time)
        {
            // Reads the active flag at the stop time before trimming, then applies it to the child
            // object and reports it to PedestrianManager.
            _isActive = _pedestrianState.isActive.GetValue(time);
            _object.SetActive(_isActive);
            _initialized = _pedestrianBehaviour.Initialized;
            PedestrianManager.Instance.UpdatePedestrianStatus(_pedestrianBehaviour, _isActive);

            // Trims every tracker at the stop time so recording continues from this point.
            _pedestrianState.crashed.RemoveToTime(time);
            _pedestrianState.initialized.RemoveToTime(time);
            _pedestrianState.isActive.RemoveToTime(time);
            _pedestrianState.velocity.RemoveToTime(time);
            _pedestrianState.invisibleStartTime.RemoveToTime(time);
            _pedestrianState.animationTime.RemoveToTime(time);
            _pedestrianState.nextGroup.RemoveToTime(time);
            _pedestrianState.animatorState.RemoveToTime(time);
            _pedestrianState.currentGroup.RemoveToTime(time);
            _pedestrianState.currentPoint.RemoveToTime(time);
            _pedestrianState.nextPoint.RemoveToTime(time);

            // The cache is refreshed from the live behaviour and animator only when the pedestrian
            // is active; for an inactive pedestrian the other cached values stay as SetFrame last
            // set them.
            if (_isActive)
            {
                _crashed = _pedestrianBehaviour.Crashed;
                _initialized = _pedestrianBehaviour.Initialized;

                _velocity = _pedestrianBehaviour.Velocity;
                _invisibleStartTime = _pedestrianBehaviour.InvisibleStartTime;
                _animationTime = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).normalizedTime;
                _nextGroup = _pedestrianBehaviour.NextGroup;
                _animatorState = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).fullPathHash;

                _currentGroup = _pedestrianBehaviour.CurrentGroup;
                _currentPoint = _pedestrianBehaviour.CurrentPoint;
                _nextPoint = _pedestrianBehaviour.NextPoint;

                // Re-initialization after a rewind happens only for a pedestrian that was
                // initialized at this time.
                if (_initialized)
                {
                    _pedestrianBehaviour.InitAfterTimeRewind();
                }
            }
        }

        private void CreateValueTrackers()
        {
            _pedestrianState.crashed = new ValueChangeTracker<bool>();
            _pedestrianState.initialized = new ValueChangeTracker<bool>();
            _pedestrianState.isActive = new ValueChangeTracker<bool>();
            _pedestrianState.velocity = new ValueChangeTracker<float>();
            _pedestrianState.invisibleStartTime = new ValueChangeTracker<float>();
            _pedestrianState.animationTime = new ValueChangeTracker<float>();
            _pedestrianState.nextGroup = new ValueChangeTracker<int>();
            _pedestrianState.animatorState = new ValueChangeTracker<int>();
            _pedestrianState.currentGroup = new ValueChangeTracker<TrafficLineGroup>();
            _pedestrianState.currentPoint = new ValueChangeTracker<TrafficPointData>();
            _pedestrianState.nextPoint = new ValueChangeTracker<TrafficPointData>();
        }

        /// <summary>
        /// Seeds every tracker with the current live values at time 0; it must follow InitObject,
        /// which creates the trackers, and does nothing without a PedestrianBehaviour.
        /// </summary>
        public void InitVariables()
        {
            if (_pedestrianBehaviour != null)
            {
                _crashed = _pedestrianBehaviour.Crashed;
                _initialized = _pedestrianBehaviour.Initialized;
                // Uses the child's activeSelf, which ignores whether its parents are active.
                _isActive = _object.activeSelf;

                _velocity = _pedestrianBehaviour.Velocity;
                _invisibleStartTime = _pedestrianBehaviour.InvisibleStartTime;
                _animationTime = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).normalizedTime;
                _nextGroup = _pedestrianBehaviour.NextGroup;
                _animatorState = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).fullPathHash;

                _currentGroup = _pedestrianBehaviour.CurrentGroup;
                _currentPoint = _pedestrianBehaviour.CurrentPoint;
                _nextPoint = _pedestrianBehaviour.NextPoint;

                _pedestrianState.crashed.AddChange(0, _crashed);
                _pedestrianState.initialized.AddChange(0, _initialized);
                _pedestrianState.isActive.AddChange(0, _isActive);
                _pedestrianState.velocity.AddChange(0, _velocity);
                _pedestrianState.invisibleStartTime.AddChange(0, _invisibleStartTime);
                _pedestrianState.animationTime.AddChange(0, _animationTime);
                _pedestrianState.nextGroup.AddChange(0, _nextGroup);
                _pedestrianState.animatorState.AddChange(0, _animatorState);

                _pedestrianState.currentGroup.AddChange(0, _currentGroup);
                _pedestrianState.currentPoint.AddChange(0, _currentPoint);
                _pedestrianState.nextPoint.AddChange(0, _nextPoint);
            }
        }

        protected override void SetObjectState(PedestrianStateRecord record, PedestrianStateRecord recordNext, float interpolationProgress)
        {
            if (_object.activeSelf && _pedestrianBehaviour.Initialized)
            {
                var rotation = new Quaternion(record.rotationX, record.rotationY, record.rotationZ, record.rotationW);
                var position = new Vector3(record.positionX, record.positionY, record.positionZ);

                // With no next record the exact recorded pose is used; otherwise the pose is
                // blended by interpolationProgress, so 0.25 between x=0 and x=4 gives x=1.
                if (recordNext != null)
                {
                    var nextRotation = new Quaternion(recordNext.rotationX, recordNext.rotationY, recordNext.rotationZ, recordNext.rotationW);
                    var nextPosition = new Vector3(recordNext.positionX, recordNext.positionY, recordNext.positionZ);
                    position = Vector3.Lerp(position, nextPosition, interpolationProgress);
                    // Quaternion.Lerp returns a normalized result, so the blended rotation stays a
                    // valid rotation.
                    rotation = Quaternion.Lerp(rotation, nextRotation, interpolationProgress);
                }

                _pedestrianBehaviour.PedestrianTransform.position = position;
                _pedestrianBehaviour.PedestrianTransform.rotation = rotation;
            }
        }

        private void SetPedestrianParamsState(float time)
        {
            // Shows or hides the child for this time before anything else reads its state.
            _object.SetActive(_pedestrianState.isActive.GetValue(time));
            _pedestrianBehaviour.Initialized = _pedestrianState.initialized.GetValue(time);

            _initialized = _pedestrianBehaviour.Initialized;
            _crashed = _pedestrianState.crashed.GetValue(time);
            _velocity = _pedestrianState.velocity.GetValue(time);
            _invisibleStartTime = _pedestrianState.invisibleStartTime.GetValue(time);
            _animationTime = _pedestrianState.animationTime.GetValue(time);
            _nextGroup = _pedestrianState.nextGroup.GetValue(time);
            _animatorState = _pedestrianState.animatorState.GetValue(time);

            _currentGroup = _pedestrianState.currentGroup.GetValue(time);
            _currentPoint = _pedestrianState.currentPoint.GetValue(time);
            _nextPoint = _pedestrianState.nextPoint.GetValue(time);

            _pedestrianBehaviour.Crashed = _crashed;
            _pedestrianBehaviour.Initialized = _initialized;
            _pedestrianBehaviour.Velocity = _velocity;
            _pedestrianBehaviour.InvisibleStartTime = _invisibleStartTime;
            _pedestrianBehaviour.NextGroup = _nextGroup;
            // The animator calls run only when the Animator is initialized.
            if (_pedestrianBehaviour.Controller.isInitialized)
            {
                // Move is true only above 0.8: a stored velocity of 0.5 gives false, and 1.2 gives
                // true.
                _pedestrianBehaviour.Controller.SetBool("Move", _velocity > 0.8f);
                // Jumps layer 0 straight to the stored state hash at the stored normalized time
                // instead of blending into it.
                _pedestrianBehaviour.Controller.Play(_animatorState, 0, _animationTime);
            }

            _pedestrianBehaviour.CurrentGroup = _currentGroup;
            _pedestrianBehaviour.CurrentPoint = _currentPoint;
            _pedestrianBehaviour.NextPoint = _nextPoint;
        }

        protected override void SetRecordValue(float time, ref PedestrianStateRecord record)
        {
            // The position comes from PedestrianPosition, but the rotation comes from the
            // behaviour's own transform, not from PedestrianTransform, which SetObjectState
            // writes.
            record.SetRecordValue(time, _pedestrianBehaviour.PedestrianPosition, _pedestrianBehaviour.transform.rotation);
        }

        private void RecordFrameContinuous(float time)
        {
            if (_isActive != _object.activeSelf)
            {
                // On activation it also calls RecordFrameAtInterval at this time, so a pose record
                // can be taken as the pedestrian appears.
                _isActive = _object.activeSelf;
                _pedestrianState.isActive.AddChange(time, _isActive);
                if (_isActive)
                {
                    RecordFrameAtInterval(time, true);
                }
            }

            // Initialized is tracked even while the pedestrian is inactive; every parameter below
            // is tracked only while it is active.
            if (_initialized != _pedestrianBehaviour.Initialized)
            {
                _initialized = _pedestrianBehaviour.Initialized;
                _pedestrianState.initialized.AddChange(time, _initialized);
            }

            if (_isActive)
            {
                if (_crashed != _pedestrianBehaviour.Crashed)
                {
                    _crashed = _pedestrianBehaviour.Crashed;
                    _pedestrianState.crashed.AddChange(time, _crashed);
                }

                if (_velocity != _pedestrianBehaviour.Velocity)
                {
                    _velocity = _pedestrianBehaviour.Velocity;
                    _pedestrianState.velocity.AddChange(time, _velocity);
                }

                if (_invisibleStartTime != _pedestrianBehaviour.InvisibleStartTime)
                {
                    _invisibleStartTime = _pedestrianBehaviour.InvisibleStartTime;
                    _pedestrianState.invisibleStartTime.AddChange(time, _invisibleStartTime);
                }

                // The animator is queried again to store the value, so the stored time comes from
                // a second read in the same frame.
                if (_animationTime != _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).normalizedTime)
                {
                    _animationTime = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).normalizedTime;
                    _pedestrianState.animationTime.AddChange(time, _animationTime);
                }

                if (_nextGroup != _pedestrianBehaviour.NextGroup)
                {
                    _nextGroup = _pedestrianBehaviour.NextGroup;
                    _pedestrianState.nextGroup.AddChange(time, _nextGroup);
                }

                if (_animatorState != _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).fullPathHash)
                {
                    _animatorState = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).fullPathHash;
                    _pedestrianState.animatorState.AddChange(time, _animatorState);
                }

                if (_currentGroup != _pedestrianBehaviour.CurrentGroup)
                {
                    _currentGroup = _pedestrianBehaviour.CurrentGroup;
                    _pedestrianState.currentGroup.AddChange(time, _currentGroup);
                }

                // Casting to object compares references and bypasses any == overload on
                // TrafficPointData.
                if ((object)_currentPoint != (object)_pedestrianBehaviour.CurrentPoint)
                {
                    _currentPoint = _pedestrianBehaviour.CurrentPoint;
                    _pedestrianState.currentPoint.AddChange(time, _currentPoint);
                }

                if ((object)_nextPoint != (object)_pedestrianBehaviour.NextPoint)
                {
                    _nextPoint = _pedestrianBehaviour.NextPoint;
                    _pedestrianState.nextPoint.AddChange(time, _nextPoint);
                }
            }
        }
    }
}
