/*
 * Abstract route-following contract for a traffic car. Subclasses supply the current and next
 * points, route setup and crossroad choices, while this base caches the required
 * TrafficCarBehaviour and releases the car from a crossing. The group and crossroad virtuals
 * return null, false or 0 until they are overridden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [RequireComponent(typeof(TrafficCarBehaviour))]
    public abstract class RouteWrapperBase : MonoBehaviour
    {
        public TrafficCrossing lastCrossing;
        /// <summary>
        /// -1 means no crossroad direction has been chosen; RemoveFromCrossroad resets it to this
        /// value.
        /// </summary>
        public int nextCrossroadDirection = -1;
        [HideInInspector] public int currentGroupOnPath;

        /// <summary>
        /// Set in Awake; a subclass that overrides Awake must call the base version, or this stays
        /// null.
        /// </summary>
        protected TrafficCarBehaviour car;

        public GameObject currentGroupObject;

        public abstract TrafficPointData GetCurrentPoint();
        public abstract TrafficPointData GetNextPoint();
        public abstract void InitRoute(TrafficPointData pointData, TrafficLineGroup currentGroup = null);
        public abstract bool HasNextPoint();
        public abstract void NoticeRoadEnd();
        public abstract void OnDisableVehicle();
        public abstract void SetTriggeredStartEvent();
        public abstract Direction GetCrossroadDirection(CrossroadSide nextSide);

        protected virtual void Awake()
        {
            car = GetComponent<TrafficCarBehaviour>();
        }

        public virtual List<GroupConnection> GetNextGroups()
        {
            return null;
        }

        public virtual bool HasNextGroup()
        {
            return false;
        }

        public virtual bool HasGreenLight()
        {
            return false;
        }

        public virtual int GetNextCrossroadDirection(List<GroupConnection> list)
        {
            return 0;
        }

        /// <summary>
        /// Acts only if the given crossing is the one last entered and the car is still on a
        /// crossroad; it then clears the turn state and tells the crossing to drop the car.
        /// </summary>
        public void RemoveFromCrossroad(TrafficCrossing crossing)
        {
            if (lastCrossing != null && lastCrossing == crossing)
            {
                if (car.OnCrossroad)
                {
                    nextCrossroadDirection = -1;
                    car.CarTurnDirection = Direction.None;
                    lastCrossing.RemoveCarFromCrossRoad(car);
                    lastCrossing = null;
                }
            }
        }
    }
}
