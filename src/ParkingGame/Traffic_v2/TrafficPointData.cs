/*
 * Serializable point on a traffic path. Only position, rotation and transitionLength are saved;
 * the other fields are runtime data such as world-space caches, ids and crossing links.
 */
using System;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [Serializable]
    public class TrafficPointData
    {
        public Vector3 position;
        public Vector3 rotation;
        [NonSerialized] public Vector3 cachedGlobalPosition;
        [NonSerialized] public Vector3 cachedGlobalRotation;
        [NonSerialized] public TransitionType transitionType;
        [NonSerialized] public Vector3 curvePoint1;
        [NonSerialized] public Vector3 curvePoint2;
        [NonSerialized] public int pointId; 
        [NonSerialized] public int groupId;
        [NonSerialized] public bool newGroup;
        [NonSerialized] public TrafficCrossing crossing;
        public float transitionLength;
        
        public TrafficPointData() { }

        public TrafficPointData(Vector3 position, Vector3 rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>
        /// One control point makes the transition a quadratic curve (CurveBezier2); the
        /// four-argument constructor sets CurveBezier3 with two control points.
        /// </summary>
        public TrafficPointData(Vector3 position, Vector3 rotation, Vector3 curvePoint1)
        {
            this.position = position;
            this.rotation = rotation;
            this.curvePoint1 = curvePoint1;
            this.transitionType = TransitionType.CurveBezier2;
        }

        public TrafficPointData(Vector3 position, Vector3 rotation, Vector3 curvePoint1, Vector3 curvePoint2)
        {
            this.position = position;
            this.rotation = rotation;
            this.curvePoint1 = curvePoint1;
            this.curvePoint2 = curvePoint2;
            this.transitionType = TransitionType.CurveBezier3;
        }

        /// <summary>
        /// Copies positions, caches, ids, curve points and transitionLength. transitionType,
        /// newGroup and crossing are not carried over, so the copy holds their default values.
        /// </summary>
        public TrafficPointData Copy()
        {
            TrafficPointData point = new TrafficPointData(position, rotation);
            point.cachedGlobalPosition = cachedGlobalPosition;
            point.cachedGlobalRotation = cachedGlobalRotation;
            point.transitionLength = transitionLength;
            point.pointId = pointId;
            point.groupId = groupId;
            point.curvePoint1 = curvePoint1;
            point.curvePoint2 = curvePoint2;
            return point;
        }
    }
}
