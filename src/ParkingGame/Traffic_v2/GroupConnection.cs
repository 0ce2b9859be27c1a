using System;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Link from the last point of a group to the first point of the next group. curvePoint is
    /// relative to the position of the group that owns the connection.
    /// </summary>
    [Serializable]
    public class GroupConnection
    {
        public TrafficLineGroup group;
        public TransitionType transitionType;
        public Vector3 curvePoint;
        public float transitionLength;
        public Direction direction;
    }
}
