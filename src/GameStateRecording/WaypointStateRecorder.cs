/*
 * Stores the time a waypoint first becomes visited and replays its IsVisited flag across rewinds,
 * telling WaypointManager each time the flag flips. Awake gets the Waypoint and registers only
 * while recording is enabled. InitObject must run before RecordFrame because it creates the state.
 * RecordFrame keeps a single change time and SetFrame compares the target time with it. StopRewind
 * clears the recorded flag when the waypoint ended unvisited, which lets a later visit store a
 * fresh time.
 */
using ParkingGame;
using ParkingGame.Waypoints;
using UnityEngine;

namespace GameStateRecording
{
    public class WaypointStateRecorder : MonoBehaviour, IObjectStateRecorder
    {
        private WaypointState waypointState;
        private Waypoint waypoint;
        private bool waypointVisitRecorded;

        public IObjectState ObjectState => waypointState;
        public float BufferLengthSeconds { get; set; }

        private void Awake()
        {
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                waypoint = GetComponent<Waypoint>();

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
            waypointVisitRecorded = false;
        }

        public void InitObject(float bufferLengthSeconds)
        {
            BufferLengthSeconds = bufferLengthSeconds;
            waypointState = new WaypointState();
        }

        public void StartRewind(float time)
        {
            RecordFrame(time);
        }

        public void StopRewind(float time)
        {
            if (!waypoint.IsVisited && waypointVisitRecorded)
            {
                waypointVisitRecorded = false;
            }
        }

        public void RecordFrame(float time)
        {
            // Writes the change time once; later visited frames skip this step until the flag is
            // cleared.
            if (waypoint != null && !waypointVisitRecorded && waypoint.IsVisited)
            {
                waypointState.waypointChangeTime = time;
                waypointVisitRecorded = true;
            }
        }

        public void SetFrame(float time)
        {
            if (waypointVisitRecorded)
            {
                // A time equal to the recorded change counts as visited, and only earlier times
                // undo the visit.
                if (!waypoint.IsVisited && time >= waypointState.waypointChangeTime)
                {
                    waypoint.IsVisited = true;
                    WaypointManager.Instance.WaypointStateChanged(waypoint);
                }
                else if (waypoint.IsVisited && time < waypointState.waypointChangeTime)
                {
                    waypoint.IsVisited = false;
                    WaypointManager.Instance.WaypointStateChanged(waypoint);
                }
            }
        }
    }
}
