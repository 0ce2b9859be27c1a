/*
 * Holds one traffic car snapshot: the frame time, velocity, angular velocity, world position and
 * rotation, plus each wheel's local rotation. Vectors and quaternions are split into separate
 * float fields and per-component arrays.
 */
using ParkingGame;
using ParkingGame.Traffic_v2;
using System;
using UnityEngine;

namespace GameStateRecording
{
    [Serializable]
    public class NewTrafficCarStateRecord : IFrameRecord
    {
        public float velocityX, velocityY, velocityZ;
        public float angularVelocityX, angularVelocityY, angularVelocityZ;
        public float carPositionX, carPositionY, carPositionZ;
        public float carRotationX, carRotationY, carRotationZ, carRotationW;
        /// <summary>
        /// Parallel arrays indexed by wheel; index i of all four arrays forms one wheel's local
        /// rotation quaternion.
        /// </summary>
        public float[] wheelsRotationsX, wheelsRotationsY, wheelsRotationsZ, wheelsRotationsW;

        public float FrameTime { get; set; }

        public NewTrafficCarStateRecord(int wheelCount)
        {
            // Stays -1 until SetRecordValue stamps a real frame time.
            FrameTime = -1;
            wheelsRotationsX = new float[wheelCount];
            wheelsRotationsY = new float[wheelCount];
            wheelsRotationsZ = new float[wheelCount];
            wheelsRotationsW = new float[wheelCount];
        }

        public void SetRecordValue(float frameTime, Vector3 carPosition, Quaternion carRotation, Vector3 velocity,
            Vector3 angularVelocity, params Transform[] wheels)
        {
            FrameTime = frameTime;
            velocityX = velocity.x;
            velocityY = velocity.y;
            velocityZ = velocity.z;
            angularVelocityX = angularVelocity.x;
            angularVelocityY = angularVelocity.y;
            angularVelocityZ = angularVelocity.z;
            carPositionX = carPosition.x;
            carPositionY = carPosition.y;
            carPositionZ = carPosition.z;
            carRotationX = carRotation.x;
            carRotationY = carRotation.y;
            carRotationZ = carRotation.z;
            carRotationW = carRotation.w;

            // Loops over the wheels passed in, not the array size: passing more wheels than the
            // constructor's wheelCount throws IndexOutOfRangeException, and passing fewer leaves
            // the remaining slots unchanged.
            for (int i = 0; i < wheels.Length; i++)
            {
                // Uses the local rotation, so each wheel's angle is stored relative to its parent
                // rather than in world space.
                wheelsRotationsX[i] = wheels[i].transform.localRotation.x;
                wheelsRotationsY[i] = wheels[i].transform.localRotation.y;
                wheelsRotationsZ[i] = wheels[i].transform.localRotation.z;
                wheelsRotationsW[i] = wheels[i].transform.localRotation.w;
            }
        }
    }
}
