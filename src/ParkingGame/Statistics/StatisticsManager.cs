/*
 * Gathers statistics into one StatisticsData instance from GameManager's events, which it
 * subscribes to when GameManager.InstanceInit fires after Init. A level load resets the drive's
 * distances and the hit series, and resets the fail count only when mode, level, difficulty or
 * vehicle changed. A vehicle load hooks the vehicle's collisions and starts a per-frame coroutine
 * that adds distance while the state is Playing. A game end records the run in the history,
 * updates the run counts and recounts the mode totals before raising LevelStatsRegistered.
 */
using System;
using System.Collections;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using Settings;
using UnityEngine;

namespace ParkingGame.Statistics
{
    /// <summary>
    /// Gathers the player's statistics from the game's events into Data: each finished run goes to the level history,
    /// the mode totals are counted again from the saved scores, and the vehicle's distances and hits are measured
    /// while a level is played.
    /// </summary>
    public class StatisticsManager
    {
        /// <summary>
        /// Hits no more than this many seconds apart continue the same series.
        /// </summary>
        private const float consecutiveHitInterval = 1f;

        private static StatisticsManager instance;

        /// <summary>
        /// Key of the last loaded level; the fail count resets only when it changes.
        /// </summary>
        private string currentLevelKey;
        /// <summary>
        /// The vehicle already measured, so a repeated VehicleLoaded for it neither subscribes
        /// again nor starts a second coroutine.
        /// </summary>
        private Vehicle measuredVehicle;
        private int consecutiveHits;
        /// <summary>
        /// Starting at float.MinValue puts the first hit far from any earlier one, so its series
        /// starts at 1.
        /// </summary>
        private float lastHitTime = float.MinValue;

        public event Action LevelStatsRegistered;

        public static StatisticsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StatisticsManager();
                }
                return instance;
            }
        }

        public StatisticsData Data { get; private set; }

        private StatisticsManager()
        {
            Data = new StatisticsData();
        }

        /// <summary>
        /// Call once: each call adds another handler, and every later event would then be counted
        /// once per call.
        /// </summary>
        public void Init()
        {
            GameManager.InstanceInit += HandleGameManagerInstanceInit;
        }

        private void HandleGameManagerInstanceInit()
        {
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
            GameManager.Instance.GameFinished += HandleGameFinished;
        }

        private void HandleLevelLoaded()
        {
            LevelSettings level = GameSettings.Instance.levelSettings;
            // E.g. mode M, level L, difficulty D and vehicle V give "M/L/D/V"; replaying that
            // combination keeps FailsCount, changing any part resets it.
            string levelKey = level.GameMode + "/" + level.LevelName + "/" + level.GameDifficulty + "/" + level.VehicleType;
            if (levelKey != currentLevelKey)
            {
                currentLevelKey = levelKey;
                Data.currentLevelStats = new StatisticsData.LevelStats();
            }
            // Distances and the hit series start over on every load, including a replay of the
            // same level.
            Data.currentCarStats = new StatisticsData.CarStats();
            consecutiveHits = 0;
        }

        private void HandleVehicleLoaded()
        {
            Vehicle vehicle = GameManager.Instance.Vehicle;
            if (vehicle == null || vehicle == measuredVehicle)
            {
                return;
            }
            measuredVehicle = vehicle;
            vehicle.VehicleCollision += HandleVehicleCollision;
            // CoroutineHost runs the loop, since this class is not a MonoBehaviour.
            CoroutineHost.Instance.StartCoroutine(MeasureDistances(vehicle));
        }

        private IEnumerator MeasureDistances(Vehicle vehicle)
        {
            Vector3 lastPosition = vehicle.transform.position;
            while (vehicle != null)
            {
                yield return null;
                // A destroyed Unity object compares equal to null, so the loop ends when the
                // vehicle is destroyed.
                if (vehicle == null)
                {
                    yield break;
                }
                Vector3 position = vehicle.transform.position;
                Vector3 step = position - lastPosition;
                // Updated even outside Playing, so movement while paused or loading is never added
                // later.
                lastPosition = position;
                if (GameManager.Instance == null || GameManager.Instance.GameState != GameState.Playing)
                {
                    continue;
                }
                float distance = step.magnitude;
                Data.currentCarStats.Distance += distance;
                Data.currentCarStats.DistanceClean += distance;
                // Movement against the forward axis counts as reverse: a step of (0,0,-2) with
                // forward (0,0,1) gives dot -2 and adds 2 to all three distances.
                if (Vector3.Dot(step, vehicle.transform.forward) < 0f)
                {
                    Data.currentCarStats.DistanceReverse += distance;
                }
            }
        }

        private void HandleVehicleCollision(Collision collision)
        {
            Data.GameStatTotal.Collisions++;
            Data.currentCarStats.DistanceClean = 0f;
            // Hits at 10.0, 10.8 and 11.5 s give 1, 2 and 3; a hit at 13.0 s comes 1.5 s later and
            // restarts at 1.
            consecutiveHits = Time.time - lastHitTime <= consecutiveHitInterval ? consecutiveHits + 1 : 1;
            lastHitTime = Time.time;
            Data.maxConsecutiveHits = Mathf.Max(Data.maxConsecutiveHits, consecutiveHits);
        }

        private void HandleGameFinished()
        {
            GameManager gameManager = GameManager.Instance;
            LevelSettings level = GameSettings.Instance.levelSettings;
            IScore score = gameManager.Score;

            // Any result but Finished counts as a fail for the current level key.
            if (gameManager.GameResult != GameResult.Finished)
            {
                Data.currentLevelStats.FailsCount++;
            }

            StatisticsData.LevelHistoryEntry entry = new StatisticsData.LevelHistoryEntry();
            entry.LevelName = level.LevelName;
            entry.GameDifficulty = level.GameDifficulty;
            entry.Vehicle = level.VehicleType;
            // Without a score the entry keeps zero stars and score and false flags.
            if (score != null)
            {
                entry.StarCount = score.StarCount;
                entry.Score = score.finalScore;
                entry.WasHighscore = score.isHighscore;
                entry.PlayedFirstTime = score.isFirst;
            }
            Data.LevelHistory.Add(entry);

            if (entry.StarCount == 3)
            {
                Data.GameStatTotal.runs3Stars++;
            }
            else if (entry.StarCount == 2)
            {
                Data.GameStatTotal.runs2Stars++;
            }

            // Raised last, so listeners see the new entry and freshly counted totals.
            CountModeTotals(gameManager);

            if (LevelStatsRegistered != null)
            {
                LevelStatsRegistered();
            }
        }

        /// <summary>
        /// Rebuilds the five mode totals from the saved scores instead of adding to them, so a
        /// replayed level is never counted twice; with no score data they stay 0. E.g. levels with
        /// 3, 1 and 0 stars give levelsMin1Stars 2, levels3Stars 1 and starCount 4.
        /// </summary>
        private void CountModeTotals(GameManager gameManager)
        {
            StatisticsData.GameStats totals = Data.GameStatTotal;
            totals.levelsMin1Stars = 0;
            totals.levels3Stars = 0;
            totals.levelsGolden = 0;
            totals.starCount = 0;
            totals.totalModeScore = 0;
            if (gameManager.CurrentModeScoreData == null)
            {
                return;
            }
            foreach (LevelScoreData levelScore in gameManager.CurrentModeScoreData)
            {
                if (levelScore.StarCount >= 1)
                {
                    totals.levelsMin1Stars++;
                }
                if (levelScore.StarCount == 3)
                {
                    totals.levels3Stars++;
                }
                if (levelScore.LevelState == LevelState.Gold)
                {
                    totals.levelsGolden++;
                }
                totals.starCount += levelScore.StarCount;
                totals.totalModeScore += levelScore.ScoreBest;
            }
        }
    }
}
