/*
 * Holds the recorded history of a pedestrian. A fixed array of pose records is allocated up front,
 * and separate ValueChangeTracker fields hold discrete values such as crash, activity, velocity,
 * animation and route points. The constructor fills only the records, so the trackers must be
 * assigned elsewhere before Clear is called.
 */
using System;
using ParkingGame.Traffic_v2;
using UnityEngine;

namespace GameStateRecording
{
    [Serializable]
    public class PedestrianState : IObjectState
    {
        public PedestrianStateRecord[] records;

        public ValueChangeTracker<bool> crashed;
        public ValueChangeTracker<bool> initialized;
        public ValueChangeTracker<bool> isActive;

        public ValueChangeTracker<float> velocity;
        public ValueChangeTracker<float> invisibleStartTime;
        public ValueChangeTracker<float> animationTime;

        public ValueChangeTracker<int> nextGroup;
        public ValueChangeTracker<int> animatorState;

        public ValueChangeTracker<TrafficLineGroup> currentGroup;

        public ValueChangeTracker<TrafficPointData> currentPoint;
        public ValueChangeTracker<TrafficPointData> nextPoint;


        public PedestrianState(int recordsBufferSize)
        {
            // Every slot is filled at construction, so the record array never holds nulls.
            this.records = new PedestrianStateRecord[recordsBufferSize];
            for (int i = 0; i < recordsBufferSize; i++)
            {
                this.records[i] = new PedestrianStateRecord();
            }
        }

        public void Clear()
        {
            // Each tracker is cut at -1, before time 0.
            this.crashed.RemoveToTime(-1);
            this.initialized.RemoveToTime(-1);
            this.isActive.RemoveToTime(-1);
            this.velocity.RemoveToTime(-1);
            this.invisibleStartTime.RemoveToTime(-1);
            this.animationTime.RemoveToTime(-1);
            this.nextGroup.RemoveToTime(-1);
            this.animatorState.RemoveToTime(-1);
            this.currentGroup.RemoveToTime(-1);
            this.currentPoint.RemoveToTime(-1);
            this.nextPoint.RemoveToTime(-1);

            // A FrameTime of -1 marks each slot with a time before the start of the timeline.
            for (int i = 0; i < records.Length; i++) {
                records[i].FrameTime = -1;
            }
        }
    }
}
