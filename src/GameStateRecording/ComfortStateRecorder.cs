/*
 * Mirrors the ComfortPoints singleton's score and three bonus flags into value-change trackers so
 * they can be rewound. The interval record buffer holds EmptyStateRecord entries only, and all
 * real data lives in the four trackers of ComfortState. RecordFrameContinuous compares each live
 * value with its cached copy in the private fields and adds a tracker change only when they
 * differ. For that reason the cache has to match ComfortPoints after every seed, restore or rewind
 * stop. InitObject builds the state, InitVariables seeds the time-0 values, and StopRewind trims
 * the trackers and reloads the cache.
 */
using ParkingGame.Scoring;
using System;
using UnityEngine;
using ParkingGame;

namespace GameStateRecording
{
    public class ComfortStateRecorder : IntervalFrameRecorder<EmptyStateRecord>
    {
        private ComfortState _comfortState;

        /// <summary>
        /// Cached copies of the last values written to the trackers; RecordFrameContinuous compares
        /// against these, not against the tracker contents.
        /// </summary>
        private float _currentPoints;
        private bool _seatbeltBonusGranted;
        private bool _headLightsBonusGranted;
        private bool _wipersBonusGranted;

        public override IObjectState ObjectState => _comfortState;
        public override EmptyStateRecord[] Records => _comfortState.records;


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
            // Disabling also resets the base and clears the trackers.
            RestartClear();
        }

        public override void InitObject(float bufferLengthSeconds)
        {
            // Rebuilds only when no state exists yet or the buffer length changed; otherwise the
            // existing trackers and records are kept.
            if (_comfortState == null || BufferLengthSeconds != bufferLengthSeconds)
            {
                base.InitObject(bufferLengthSeconds);

                // One record slot per interval, rounded up: a 10-second buffer with an interval of
                // 0.3 gives 33.3, so 34 slots.
                _comfortState = new ComfortState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
                CreateValueTrackers();
            }
        }

        public override void RecordFrame(float time)
        {
            if (_comfortState != null)
            {
                RecordFrameContinuous(time);
            }
        }

        public override void SetFrame(float time)
        {
            // The trackers are applied first, then the base handles the interval records, which
            // carry no data here.
            ApplyComfortState(time);

            base.SetFrame(time);
        }

        public override void StartRewind(float time)
        {
            base.StartRewind(time);

            // Captures any change made since the last recorded frame before rewinding begins.
            RecordFrameContinuous(time);
        }

        public void RestartClear()
        {
            Reset();
            if (_comfortState != null)
            {
                _comfortState.Clear();
            }
        }

        public override void StopRewind(float time)
        {
            // Trims each tracker at the rewind stop time, then reloads the cache from
            // ComfortPoints so recording resumes from the live values.
            _comfortState.currentPoints.RemoveToTime(time);
            _comfortState.seatbeltBonusGranted.RemoveToTime(time);
            _comfortState.headLightsBonusGranted.RemoveToTime(time);
            _comfortState.wipersBonusGranted.RemoveToTime(time);

            _currentPoints = ComfortPoints.Instance.currentPoints;
            _seatbeltBonusGranted = ComfortPoints.Instance.SeatbeltBonusGranted;
            _headLightsBonusGranted = ComfortPoints.Instance.HeadLightsBonusGranted;
            _wipersBonusGranted = ComfortPoints.Instance.WipersBonusGranted;
        }

        private void CreateValueTrackers()
        {
            _comfortState.currentPoints = new ValueChangeTracker<float>();
            _comfortState.seatbeltBonusGranted = new ValueChangeTracker<bool>();
            _comfortState.headLightsBonusGranted = new ValueChangeTracker<bool>();
            _comfortState.wipersBonusGranted = new ValueChangeTracker<bool>();
        }

        /// <summary>
        /// Must run after InitObject because it writes into the trackers that CreateValueTrackers
        /// builds; it does nothing when no ComfortPoints instance exists.
        /// </summary>
        public void InitVariables()
        {
            if (ComfortPoints.Instance != null)
            {
                _currentPoints = ComfortPoints.Instance.currentPoints;
                _seatbeltBonusGranted = ComfortPoints.Instance.SeatbeltBonusGranted;
                _headLightsBonusGranted = ComfortPoints.Instance.HeadLightsBonusGranted;
                _wipersBonusGranted = ComfortPoints.Instance.WipersBonusGranted;

                _comfortState.currentPoints.AddChange(0, _currentPoints);
                _comfortState.seatbeltBonusGranted.AddChange(0, _seatbeltBonusGranted);
                _comfortState.headLightsBonusGranted.AddChange(0, _headLightsBonusGranted);
                _comfortState.wipersBonusGranted.AddChange(0, _wipersBonusGranted);
            }
        }

        /// <summary>
        /// Nothing to apply per interval record; restoring happens in ApplyComfortState from
        /// the trackers.
        /// </summary>
        protected override void SetObjectState(EmptyStateRecord record, EmptyStateRecord recordNext, float interpolationProgress)
        {
            
        }

        private void ApplyComfortState(float time)
        {
            _currentPoints = _comfortState.currentPoints.GetValue(time);
            _seatbeltBonusGranted = _comfortState.seatbeltBonusGranted.GetValue(time);
            _headLightsBonusGranted = _comfortState.headLightsBonusGranted.GetValue(time);
            _wipersBonusGranted = _comfortState.wipersBonusGranted.GetValue(time);

            // Writes the restored values back so the live scoring component matches the chosen
            // time.
            ComfortPoints.Instance.currentPoints = _currentPoints;
            ComfortPoints.Instance.SeatbeltBonusGranted = _seatbeltBonusGranted;
            ComfortPoints.Instance.HeadLightsBonusGranted = _headLightsBonusGranted;
            ComfortPoints.Instance.WipersBonusGranted = _wipersBonusGranted;
        }

        /// <summary>
        /// Left empty because EmptyStateRecord carries no data; every value is captured through the
        /// trackers instead.
        /// </summary>
        protected override void SetRecordValue(float time, ref EmptyStateRecord record)
        {
            
        }

        private void RecordFrameContinuous(float time)
        {
            // Exact float comparison, so any change in points, however small, adds a tracker entry
            // at this time.
            if (_currentPoints != ComfortPoints.Instance.currentPoints)
            {
                _currentPoints = ComfortPoints.Instance.currentPoints;
                _comfortState.currentPoints.AddChange(time, _currentPoints);
            }

            if (_seatbeltBonusGranted != ComfortPoints.Instance.SeatbeltBonusGranted)
            {
                _seatbeltBonusGranted = ComfortPoints.Instance.SeatbeltBonusGranted;
                _comfortState.seatbeltBonusGranted.AddChange(time, _seatbeltBonusGranted);
            }

            if (_headLightsBonusGranted != ComfortPoints.Instance.HeadLightsBonusGranted)
            {
                _headLightsBonusGranted = ComfortPoints.Instance.HeadLightsBonusGranted;
                _comfortState.headLightsBonusGranted.AddChange(time, _headLightsBonusGranted);
            }

            if (_wipersBonusGranted != ComfortPoints.Instance.WipersBonusGranted)
            {
                _wipersBonusGranted = ComfortPoints.Instance.WipersBonusGranted;
                _comfortState.wipersBonusGranted.AddChange(time, _wipersBonusGranted);
            }
        }
    }

    [Serializable]
    public class ComfortState : IObjectState
    {
        public ValueChangeTracker<float> currentPoints;
        public ValueChangeTracker<bool> seatbeltBonusGranted;
        public ValueChangeTracker<bool> headLightsBonusGranted;
        public ValueChangeTracker<bool> wipersBonusGranted;

        public EmptyStateRecord[] records;

        public ComfortState(int recordsBufferSize)
        {
            records = new EmptyStateRecord[recordsBufferSize];
            for (int i = 0; i < recordsBufferSize; i++)
            {
                records[i] = new EmptyStateRecord();
            }
        }

        public void Clear()
        {
            // Passes -1, a time earlier than the time-0 entries that InitVariables adds.
            currentPoints.RemoveToTime(-1);
            seatbeltBonusGranted.RemoveToTime(-1);
            headLightsBonusGranted.RemoveToTime(-1);
            wipersBonusGranted.RemoveToTime(-1);
        }
    }
}
