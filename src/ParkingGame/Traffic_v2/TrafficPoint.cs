/*
 * Scene component for one authored traffic point: its links to neighbouring points, its owning
 * group, lane settings, and whether it serves traffic or another point type.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// Represents a traffic point
    /// </summary>
    public class TrafficPoint : MonoBehaviour
    {
        public Connection nextConnection;
        public Connection prevConnection;
        public TrafficLineGroup group;

        [Range(0, 10)] public int groupType = 0;
        public float lineDistance = 0;
        public TrafficLine line = TrafficLine.Right;
        public float lineWidth = 4;

        public PointType pointType = PointType.Traffic;
    }
}
