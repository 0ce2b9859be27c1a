/*
 * Records when a checkpoint first becomes visited and each change of its component's enabled flag,
 * then replays both during a rewind. Awake looks up the Checkpoint and registers with
 * GameStateRecorder only while recording is enabled. InitObject must run before any other call
 * because it builds the state object that the other methods use. RecordFrame stores a single visit
 * time plus every enabled change, and SetFrame flips IsVisited around that time, tells
 * WaypointManager, and restores enabled. StopRewind drops the visit flag when the rewind left the
 * checkpoint unvisited, so a later visit stores a fresh time.
 */
using ParkingGame;
using ParkingGame.Waypoints;
using UnityEngine;

namespace GameStateRecording
{
    public class CheckpointStateRecorder : MonoBehaviour, IObjectStateRecorder
    {
        private ForkliftCheckpointState checkpointState;
        private Checkpoint checkpoint;
        /// <summary>
        /// Set once the visit time is stored; later frames leave that time alone until StopRewind
        /// or Reset clears this flag.
        /// </summary>
        private bool checkpointVisitRecorded;
        /// <summary>
        /// Last enabled value written to the tracker; starting at false matches the false passed to
        /// the tracker's constructor, so only real changes are logged.
        /// </summary>
        private bool lastEnabledValue;

        public IObjectState ObjectState => checkpointState;
        public float BufferLengthSeconds { get; private set; }

        private void Awake()
        {
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                checkpoint = GetComponent<Checkpoint>();
                lastEnabledValue = false;

                GameStateRecorder.Instance.RegisterRecorder(this);
            }
        }

        private void OnDestroy()
        {
            if (GameStateRecorder.Instance != null)
            {
                GameStateRecorder.Instance.DeregisterRecorder(this);
            }
        }

        public void Reset()
        {
            lastEnabledValue = false;

            checkpointVisitRecorded = false;
            checkpointState.scriptEnabledChanges.RemoveToTime(0);
        }

        public void InitObject(float bufferLengthSeconds)
        {
            BufferLengthSeconds = bufferLengthSeconds;
            checkpointState = new ForkliftCheckpointState();
            checkpointState.scriptEnabledChanges = new ValueChangeTracker<bool>(false);
        }

        public void StartRewind(float time)
        {
            RecordFrame(time);
        }

        public void StopRewind(float time)
        {
            if (!checkpoint.IsVisited && checkpointVisitRecorded)
            {
                checkpointVisitRecorded = false;
            }

            // Resyncs with the live component so the next RecordFrame logs only changes made after
            // the rewind.
            lastEnabledValue = checkpoint.enabled;
        }

        public void RecordFrame(float time)
        {
            if (checkpoint != null)
            {
                if (!checkpointVisitRecorded && checkpoint.IsVisited)
                {
                    checkpointState.waypointChangeTime = time;
                    checkpointVisitRecorded = true;
                }

                if (lastEnabledValue != checkpoint.enabled)
                {
                    lastEnabledValue = checkpoint.enabled;
                    checkpointState.scriptEnabledChanges.AddChange(time, checkpoint.enabled);
                }
            }
        }

        public void SetFrame(float time)
        {
            // Without a recorded visit nothing is restored, and the enabled flag is left untouched
            // as well.
            if (checkpointVisitRecorded)
            {
                // Example: a visit recorded at 12.0 becomes unvisited when scrubbing to 10.0 and
                // visited again at 12.0 or later.
                if (!checkpoint.IsVisited && time >= checkpointState.waypointChangeTime)
                {
                    checkpoint.IsVisited = true;
                    WaypointManager.Instance.WaypointStateChanged(checkpoint);
                }
                else if (checkpoint.IsVisited && time < checkpointState.waypointChangeTime)
                {
                    checkpoint.IsVisited = false;
                    WaypointManager.Instance.WaypointStateChanged(checkpoint);
                }

                checkpoint.enabled = checkpointState.scriptEnabledChanges.GetValue(time);
            }
        }
    }
}
