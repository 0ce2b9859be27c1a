/*
 * Holds the settings for one intro camera move. Each of four channels (pitch, yaw, distance,
 * target offset) has an on flag, a speed and a start value. The resource loader fills an instance,
 * and the intro animator drives the camera from it.
 */
using UnityEngine;

namespace ParkingGame.IntroCameraAnimation
{
    public class IntroCameraAnimData
    {
        /// <summary>
        /// Every channel starts switched off, with zero speeds and start values and an identity
        /// offset, so a fresh instance animates nothing.
        /// </summary>
        public IntroCameraAnimData()
        {
            targetOffsetStart = new TransformValue(Vector3.zero, Quaternion.identity, Vector3.one);
            distanceAnimEnable = false;
            distanceSpeed = 0;
            distanceStart = 0;
            name = "anim test";
            pitchAngleStart = 0;
            pitchAnimEnable = false;
            pitchSpeed = 0;
            targetOffsetAnimEnable = false;
            targetOffsetSpeed = 0;
            yawAngleStart = 0;
            yawAnimEnable = false;
            yawSpeed = 0;

        }
        #region Properties

        public string name { get; set; }

        public bool pitchAnimEnable { get; set; }

        public float pitchSpeed { get; set; }

        public float pitchAngleStart { get; set; }

        public bool yawAnimEnable { get; set; }

        public float yawSpeed { get; set; }

        public float yawAngleStart { get; set; }

        public bool distanceAnimEnable { get; set; }

        public float distanceSpeed { get; set; }

        public float distanceStart { get; set; }

        public bool targetOffsetAnimEnable { get; set; }

        public TransformValue targetOffsetStart { get; set; }

        public float targetOffsetSpeed { get; set; }
        #endregion
    }

}
