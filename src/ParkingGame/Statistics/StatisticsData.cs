/*
 * Plain containers that StatisticsManager fills. Nested classes group the mode totals, one level's
 * fail count, one drive's distances and one finished run, and the fields hold one instance of each
 * plus the run history and the longest hit series.
 */
using System;
using System.Collections.Generic;

namespace ParkingGame.Statistics
{
    /// <summary>
    /// Statistics gathered over the runs of this session: totals over the current mode, the history of finished runs,
    /// the current level's fails and the distances the vehicle drove.
    /// </summary>
    public class StatisticsData
    {
        public class GameStats
        {
            public int levelsMin1Stars;
            public int levels3Stars;
            public int levelsGolden;
            public int starCount;
            public int totalModeScore;
            public int runs3Stars;
            public int runs2Stars;
            /// <summary>
            /// Counts every collision of the session; StatisticsManager never resets it, nor the
            /// two run counts.
            /// </summary>
            public int Collisions;
        }

        public class LevelStats
        {
            public int FailsCount;
        }

        public class CarStats
        {
            public float Distance;
            public float DistanceReverse;
            /// <summary>
            /// Distance since the last collision; StatisticsManager zeroes it on each hit.
            /// </summary>
            public float DistanceClean;
        }

        public class LevelHistoryEntry
        {
            public int StarCount;
            public int Score;
            public bool WasHighscore;
            public bool PlayedFirstTime;
            public string LevelName;
            public GameDifficulty GameDifficulty;
            public VehicleType Vehicle;
        }

        public GameStats GameStatTotal = new GameStats();
        public LevelStats currentLevelStats = new LevelStats();
        public CarStats currentCarStats = new CarStats();
        public List<LevelHistoryEntry> LevelHistory = new List<LevelHistoryEntry>();
        /// <summary>
        /// Longest series of hits, each within one second of the previous.
        /// </summary>
        public int maxConsecutiveHits;

        public LevelHistoryEntry GetLastScore()
        {
            // With no history yet, returns a new zeroed entry that is not added to the list.
            return LevelHistory.Count > 0 ? LevelHistory[LevelHistory.Count - 1] : new LevelHistoryEntry();
        }
    }
}
