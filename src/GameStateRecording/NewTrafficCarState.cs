/*
 * Recorded history of one traffic car. It holds a fixed-size array of per-frame records, built in
 * full at construction, plus ValueChangeTracker fields for values kept as changes rather than per
 * frame. Clear resets every tracker with RemoveToTime(-1) and sets each record's FrameTime to -1,
 * keeping the array for reuse. The trackers are not created in this constructor.
 */
using ParkingGame.Traffic_v2;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameStateRecording
{
    [Serializable]
    public class NewTrafficCarState : IObjectState
    {
        /// <summary>
        /// Every element is created in the constructor, so no slot is null.
        /// </summary>
        public NewTrafficCarStateRecord[] records;

        public ValueChangeTracker<bool> crashedChanges;
        public ValueChangeTracker<bool> triggeredChanges;
        public ValueChangeTracker<bool> waitingOnCrossRoadChanges;
        public ValueChangeTracker<bool> onCrossroadChanges;
        public ValueChangeTracker<bool> carActive;
        public ValueChangeTracker<bool> initialized;
        public ValueChangeTracker<bool> breaking;

        public ValueChangeTracker<bool> sign;
        public ValueChangeTracker<bool> checkForSign;
        public ValueChangeTracker<float> signTime;

        public ValueChangeTracker<List<TrafficPointData>> currentRoute;
        public ValueChangeTracker<int> currentPathGroupChanges;
        public ValueChangeTracker<int> currentCrossRoadDecisionIndexChanges;
        public ValueChangeTracker<int> nextCrossroadDirectionChanges;

        public ValueChangeTracker<TrafficCrossing> currentTrafficCrossing;
        public ValueChangeTracker<TrafficRoute> startRoute;
        public ValueChangeTracker<SpawnPoint> startSpawnPoint;

        public ValueChangeTracker<TrafficLineGroup> currentGroup;
        public ValueChangeTracker<Direction> turnDirection;
        public ValueChangeTracker<TrafficCrossing> currentCrossing;

        /// <summary>
        /// recordsBufferSize sets the array length. 0 gives an empty array, and a negative value
        /// makes the array creation throw OverflowException. carWheelsCount is passed to each
        /// record.
        /// </summary>
        public NewTrafficCarState(int recordsBufferSize, int carWheelsCount)
        {
            this.records = new NewTrafficCarStateRecord[recordsBufferSize];

            for (int i = 0; i < recordsBufferSize; i++)
            {
                records[i] = new NewTrafficCarStateRecord(carWheelsCount);
            }
        }

        public void Clear()
        {
            // All twenty tracker fields get the same RemoveToTime(-1) call, in two groups of ten,
            // so a tracker added to the class needs its own line here.
            crashedChanges.RemoveToTime(-1);
            triggeredChanges.RemoveToTime(-1);
            waitingOnCrossRoadChanges.RemoveToTime(-1);
            onCrossroadChanges.RemoveToTime(-1);
            carActive.RemoveToTime(-1);
            initialized.RemoveToTime(-1);
            breaking.RemoveToTime(-1);
            sign.RemoveToTime(-1);
            checkForSign.RemoveToTime(-1);
            signTime.RemoveToTime(-1);

            turnDirection.RemoveToTime(-1);
            currentCrossing.RemoveToTime(-1);
            startRoute.RemoveToTime(-1);
            startSpawnPoint.RemoveToTime(-1);
            currentGroup.RemoveToTime(-1);
            nextCrossroadDirectionChanges.RemoveToTime(-1);
            currentRoute.RemoveToTime(-1);
            currentPathGroupChanges.RemoveToTime(-1);
            currentCrossRoadDecisionIndexChanges.RemoveToTime(-1);
            currentTrafficCrossing.RemoveToTime(-1);

            // Records are not reallocated. FrameTime -1 marks an unused slot, the same value a
            // PedestrianStateRecord starts with.
            for (int i = 0; i < records.Length; i++)
            {
                records[i].FrameTime = -1;
            }
        }
    }
}
