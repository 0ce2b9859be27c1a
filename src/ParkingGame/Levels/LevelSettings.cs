/*
 * Per-level settings: name, target time, intro camera animation choice and flags, starting camera
 * yaw, distance, target offset and pitch, and a free-form parameter dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

namespace ParkingGame.Levels
{
    public class LevelSettings
    {
        public string LevelName { get; set; }
        public float TargetTime { get; set; }
        public int LastSelectedIntroCameraAnim { get; set; }
        public string LastSelectedIntroCameraAnimation { get; set; }
        public bool EnableIntroCameraAnim { get; set; }
        public bool EnableOverwriteCameraAnimData { get; set; }


        public float YawAngleStart { get; set; }
        public float DistanceStart { get; set; }
        public TransformValue TargetOffsetStart { get; set; }
        public float PitchAngleStart { get; set; }

        /// <summary>
        /// Keys and values are untyped objects, so readers must cast them.
        /// </summary>
        public Dictionary<object, object> LevelParameters { get; set; }
    }
}
