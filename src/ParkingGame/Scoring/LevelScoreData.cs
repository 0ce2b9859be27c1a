/*
 * Serializable per-level record of lock state, best score, star count and best time.
 */
using System;

namespace ParkingGame.Scoring
{
    [Serializable]
    public class LevelScoreData
    {
        public LevelState LevelState { get; set; }
        public int ScoreBest { get; set; }
        public int StarCount { get; set; }
        public float TimeBest { get; set; }
    }
}
