/*
 * Connection is a serializable link from one traffic point to another. It holds the target point,
 * the transition type and a control point used when the transition is not a straight line.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    [System.Serializable]
    public class Connection
    {
        public TrafficPoint point;
        public TransitionType transitionType;
        public Vector3 curvePoint;

        /// <summary>
        /// Creates a straight link. curvePoint keeps its default of Vector3.zero because a Line
        /// transition has no control point.
        /// </summary>
        public Connection(TrafficPoint point)
        {
            this.point = point;
            transitionType = TransitionType.Line;
        }

        public Connection(TrafficPoint point, TransitionType transitionType, Vector3 curvePoint)
        {
            this.point = point;
            this.transitionType = transitionType;
            this.curvePoint = curvePoint;
        }
    }
}
