/*
 * A scenery name plus an untyped parameter dictionary; the nested LevelParameters enum declares a
 * single value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels
{
    public class ScenerySettings
    {
        public string Name { get; set; }
        public Dictionary<object, object> SceneryParameters { get; set; }

        public enum LevelParameters
        {
            Param1

        }

    }
}
