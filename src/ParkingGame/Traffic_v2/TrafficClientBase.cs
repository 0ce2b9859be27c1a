/*
 * Shared state for traffic participants: braking, crossroad flags, turn direction, and a transform
 * and position that Awake records once.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class TrafficClientBase : MonoBehaviour
    {
        public float frontStopOffset = 7;

        public bool Braking { get; set; }
        public Transform CarTransform { get; protected set; }
        public Vector3 CarPosition { get; set; }
        public Direction dir;
        /// <summary>
        /// Reads and writes the public dir field, so both names share one value.
        /// </summary>
        public Direction CarTurnDirection { get => dir; set => dir = value; } //dir property alias
        public bool WaitingOnCrossroad { get; set; }
        public bool OnCrossroad { get; set; }

        protected virtual void Awake()
        {
            CarTransform = GetComponent<Transform>();
            CarPosition = CarTransform.position;
        }
    }
}
