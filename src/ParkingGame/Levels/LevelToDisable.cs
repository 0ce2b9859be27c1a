/*
 * Identifies one level by game mode and number. The parameterless constructor defaults to
 * GameMode.Template and level 0.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;

namespace ParkingGame.Levels
{
    [Serializable]
    public class LevelToDisable
    {
        public GameMode Mode;
        public int Level;

        public LevelToDisable()
        {
            Mode = GameMode.Template;
            Level = 0;
        }

        public LevelToDisable(GameMode mode, int level)
        {
            Mode = mode;
            Level = level;
        }
    }
}
