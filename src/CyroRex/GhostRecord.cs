/*
 * A serializable snapshot of one recorded frame of the car. It holds the body position, the body
 * rotation quaternion, the wheel rotation quaternions and the frame time, all stored as plain
 * float properties instead of Vector3 or Quaternion.
 */
using UnityEngine;
using ParkingGame;

namespace CyroRex
{
    [System.Serializable]
    public class GhostRecord
    {
        public float BodyPosition_x { get; set; }

        public float BodyPosition_y { get; set; }

        public float BodyPosition_z { get; set; }

        public float BodyRotation_x { get; set; }

        public float BodyRotation_y { get; set; }

        public float BodyRotation_z { get; set; }

        public float BodyRotation_w { get; set; }

        /// <summary>
        /// The four wheel arrays are parallel: wheel i's quaternion is (x[i], y[i], z[i], w[i]).
        /// </summary>
        public float[] WheelsRotations_x { get; set; }

        public float[] WheelsRotations_y { get; set; }

        public float[] WheelsRotations_z { get; set; }

        public float[] WheelsRotations_w { get; set; }

        public float FrameTime { get; set; }

        /// <summary>
        /// Leaves the body fields at zero and gives each wheel array one slot, so a record made
        /// this way has wheel index 0 but no index 1.
        /// </summary>
        public GhostRecord()
        {
            WheelsRotations_x = new float[1];
            WheelsRotations_y = new float[1];
            WheelsRotations_z = new float[1];
            WheelsRotations_w = new float[1];

        }

        /// <summary>
        /// Always stores exactly two wheels, at index 0 and index 1.
        /// </summary>
        public GhostRecord(Vector3 _bodyPosition, Quaternion _bodyRotation, Quaternion _wheelRotation1, Quaternion _wheelRotation2, float frameTime)
        {
            FrameTime = frameTime;

            BodyPosition_x = _bodyPosition.x;
            BodyPosition_y = _bodyPosition.y;
            BodyPosition_z = _bodyPosition.z;

            BodyRotation_x = _bodyRotation.x;
            BodyRotation_y = _bodyRotation.y;
            BodyRotation_z = _bodyRotation.z;
            BodyRotation_w = _bodyRotation.w;

            WheelsRotations_x = new float[2];
            WheelsRotations_y = new float[2];
            WheelsRotations_z = new float[2];
            WheelsRotations_w = new float[2];
            WheelsRotations_x[0] = _wheelRotation1.x;
            WheelsRotations_y[0] = _wheelRotation1.y;
            WheelsRotations_z[0] = _wheelRotation1.z;
            WheelsRotations_w[0] = _wheelRotation1.w;
            WheelsRotations_x[1] = _wheelRotation2.x;
            WheelsRotations_y[1] = _wheelRotation2.y;
            WheelsRotations_z[1] = _wheelRotation2.z;
            WheelsRotations_w[1] = _wheelRotation2.w;
        }
    }

}
