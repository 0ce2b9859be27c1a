/*
 * One frame of a pedestrian's pose, kept as seven plain floats. SetRecordValue copies a position,
 * a quaternion and the frame time, and a new record starts with FrameTime -1 to mark it unused.
 */
using ParkingGame;
using System;
using UnityEngine;

namespace GameStateRecording
{
    [Serializable]
    public class PedestrianStateRecord : IFrameRecord
    {
        /// <summary>
        /// Rotation is stored as raw quaternion components x, y, z and w, and all four are needed
        /// to rebuild it.
        /// </summary>
        public float positionX, positionY, positionZ, rotationX, rotationY, rotationZ, rotationW;

        public float FrameTime { get; set; }

        public void SetRecordValue(float frameTime, Vector3 position, Quaternion rotation)
        {
            FrameTime = frameTime;
            
            positionX = position.x;
            positionY = position.y;
            positionZ = position.z;
            rotationX = rotation.x;
            rotationY = rotation.y;
            rotationZ = rotation.z;
            rotationW = rotation.w;
        }

        public PedestrianStateRecord()
        {
            FrameTime = -1;
        }
        

    }
}
