using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    /// <summary>
    /// One road arrow of the GPS path: where it stands, how it turns, and which section it is on
    /// (distance and time along the section that ends at the next point).
    /// </summary>
    public struct GPSArrowData
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 childRotation;
        public float distance;
        public float time;
        public int pointId;
        public int groupId;
        public ArrowState state;
    }
}
