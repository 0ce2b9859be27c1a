/*
 * Records the moment a traffic group trigger first reports wasVisited and restores that flag when
 * time is rewound. Awake finds the trigger and registers only while recording is enabled, and
 * InitObject creates the state that RecordFrame writes. Only one change time is kept: RecordFrame
 * stores it once, and SetFrame sets wasVisited to true at or after that time and to false before
 * it. StopRewind clears the recorded flag when the trigger ended unvisited, so the next visit
 * stores a new time.
 */
using ParkingGame.Traffic_v2;
using UnityEngine;
using ParkingGame;

namespace GameStateRecording
{
    public class TrafficGroupTriggerStateRecorder : MonoBehaviour, IObjectStateRecorder
    {
        private TrafficGroupTriggerState trafficGroupTriggerState;
        private TrafficGroupTrigger trafficGroupTrigger;
        /// <summary>
        /// True once the visit time is stored; until StopRewind or Reset clears it, later frames
        /// leave that time alone.
        /// </summary>
        private bool trafficGroupWasVisitRecorded;

        public IObjectState ObjectState => trafficGroupTriggerState;
        public float BufferLengthSeconds { get; set; }

        private void Awake()
        {
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                trafficGroupTrigger = GetComponent<TrafficGroupTrigger>();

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
            trafficGroupWasVisitRecorded = false;
        }

        public void InitObject(float bufferLengthSeconds)
        {
            BufferLengthSeconds = bufferLengthSeconds;
            trafficGroupTriggerState = new TrafficGroupTriggerState();
        }

        public void StartRewind(float time)
        {
            RecordFrame(time);
        }

        public void StopRewind(float time)
        {
            if (!trafficGroupTrigger.wasVisited && trafficGroupWasVisitRecorded)
            {
                trafficGroupWasVisitRecorded = false;
            }
        }

        public void RecordFrame(float time)
        {
            if (trafficGroupTrigger != null && !trafficGroupWasVisitRecorded && trafficGroupTrigger.wasVisited)
            {
                trafficGroupTriggerState.wasVisitedChangeTime = time;
                trafficGroupWasVisitRecorded = true;
            }
        }

        public void SetFrame(float time)
        {
            // Nothing is restored before a visit has been recorded.
            if (trafficGroupWasVisitRecorded)
            {
                // Example: with a visit at 8.5, rewinding to 6 sets the flag to false, and moving
                // to 9 sets it to true again.
                if (!trafficGroupTrigger.wasVisited && time >= trafficGroupTriggerState.wasVisitedChangeTime)
                {
                    trafficGroupTrigger.wasVisited = true;
                }
                else if (trafficGroupTrigger.wasVisited && time < trafficGroupTriggerState.wasVisitedChangeTime)
                {
                    trafficGroupTrigger.wasVisited = false;
                }
            }
        }
    }
}
