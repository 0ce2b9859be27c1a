/*
 * Keeps per-level score and lock data for each mode and difficulty pair, one file per pair under
 * the Scores folder, and caches each loaded ScoresData so later reads and edits share one object.
 * Loading builds default data when a file is missing or empty, and extends stored data when the
 * mode has gained levels. Saves and unlocks change the cached object and then write the whole
 * pair's file back. Per-vehicle views are split out and merged by ScoreRules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagement;
using ParkingGame.GameConfiguration;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Scoring
{
    public class LevelScoreDataManager : DocsDataManager
    {
        /// <summary>
        /// Cache key; default value-type equality compares both fields, so an equal mode and
        /// difficulty find the same entry.
        /// </summary>
        public struct ScoreCacheKey
        {
            public GameMode gameMode;
            public GameDifficulty gameDifficulty;

            public ScoreCacheKey(GameMode gameMode, GameDifficulty gameDifficulty)
            {
                this.gameMode = gameMode;
                this.gameDifficulty = gameDifficulty;
            }
        }

        private readonly string scorePath = "Scores/";
        /// <summary>
        /// Called after the cache is cleared so listeners can reload their scores.
        /// </summary>
        public Action ScoreReloadHandler;

        /// <summary>
        /// Holds at most one ScoresData per mode and difficulty; entries stay until
        /// ClearScoresCache.
        /// </summary>
        private Dictionary<ScoreCacheKey, ScoresData> scoresCache = new Dictionary<ScoreCacheKey, ScoresData>();

        private static LevelScoreDataManager instance;

        public static LevelScoreDataManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new LevelScoreDataManager();
                return instance;
            }
        }

        public event Action<GameMode, GameDifficulty, VehicleType, int> LevelUnlocked;
        public event Action AllLevelsUnlocked;

        /// <summary>
        /// Joins the folder with the enum names as Scores/&lt;mode&gt;_&lt;difficulty&gt;; load and
        /// save must use this same path.
        /// </summary>
        private string CreateScoreFilePath(GameMode gameMode, GameDifficulty gameDifficulty)
        {
            return scorePath + gameMode + "_" + gameDifficulty;
        }

        public void ClearScoresCache()
        {
            // Dropping the cache makes the next load of each pair read its file again.
            scoresCache.Clear();

            if (ScoreReloadHandler != null)
            {
                ScoreReloadHandler();
            }
        }

        /// <summary>
        /// Returns the cached object itself, so a caller that changes it must save it for the
        /// change to persist.
        /// </summary>
        private ScoresData LoadModeScoresRaw(GameMode gameMode, GameDifficulty gameDifficulty)
        {
            ScoresData scores = null;

            ScoreCacheKey key = new ScoreCacheKey(gameMode, gameDifficulty);

            if (scoresCache.TryGetValue(key, out scores) == false)
            {
                // Ensures the Scores folder exists before the first read or write.
                IOUtils.CreateDirectoryInDataPath(scorePath);
                scores = LoadData<ScoresData>(CreateScoreFilePath(gameMode, gameDifficulty));
                // A null or empty result counts as no data and is replaced by defaults, which are
                // also saved; otherwise levels added since the last save are appended.
                if (scores != null && scores.ModeScores.Count != 0)
                    scores = MatchScoresWithLevelCount(scores, gameMode, gameDifficulty);
                else
                    scores = InitModeScoreData(gameMode, gameDifficulty);

                // Both paths cache the result, so each pair is read from disk at most once until
                // the cache is cleared.
                scoresCache[key] = scores;
            }

            return scores;
        }

        public List<LevelScoreData> LoadModeScores(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType)
        {
            return ScoreRules.ExtractScores(vehicleType, LoadModeScoresRaw(gameMode, gameDifficulty));
        }

        /// <summary>
        /// Merges one vehicle type's list into the mode-wide data with ScoreRules, then writes the
        /// whole pair's file.
        /// </summary>
        public void SaveModeScores(List<LevelScoreData> scoreList, GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType)
        {
            ScoreCacheKey key = new ScoreCacheKey(gameMode, gameDifficulty);

            ScoresData cachedScores;
            if (scoresCache.TryGetValue(key, out cachedScores))
            {
                ScoreRules.ApplyScores(vehicleType, scoreList, ref cachedScores);
            }
            else
            {
                Debug.Log("<<<<>>>> NOT FOUND IN CACHE");
                // On a miss the data is loaded, which also caches it, so the merge still lands in
                // the cached object.
                cachedScores = LoadModeScoresRaw(gameMode, gameDifficulty);
                ScoreRules.ApplyScores(vehicleType, scoreList, ref cachedScores);
            }

            SaveModeScores(cachedScores, gameMode, gameDifficulty);
        }

        private void SaveModeScores(ScoresData modeScores, GameMode gameMode, GameDifficulty gameDifficulty)
        {
            SaveData(CreateScoreFilePath(gameMode, gameDifficulty), modeScores);
        }

        /// <summary>
        /// Builds fresh data with one empty entry per level in the mode's level list, unlocks the
        /// first levels and writes it to disk at once.
        /// </summary>
        private ScoresData InitModeScoreData(GameMode gameMode, GameDifficulty gameDifficulty)
        {
            ScoresData scores = new ScoresData();

            string[] levelList = LevelDataManager.Instance.GetLevelList(gameMode);
            List<Dictionary<VehicleType, LevelScoreData>> modeScores = new List<Dictionary<VehicleType, LevelScoreData>>(levelList.Length);
            for (int i = 0; i < levelList.Length; i++)
            {
                modeScores.Add(new Dictionary<VehicleType, LevelScoreData>());
            }

            // The first unlockedLevelCount levels start unlocked for every vehicle type. The config
            // can override the count, and zero or negative values fall back to 1.
            int unlockedLevelCount = 1;

            object param;
            if (GameConfigDataManager.Instance.Config.TryGetCustomParameter(gameMode, SimpleConfigurationParameters.LevelUnlockInterval, out param))
            {
                // The parameter is unboxed, so it must hold an int; any other boxed type throws
                // InvalidCastException.
                unlockedLevelCount = (int)param;
                if (unlockedLevelCount <= 0)
                {
                    unlockedLevelCount = 1;
                }
            }

            // Every VehicleType value gets the same unlocked levels.
            if (modeScores.Count != 0)
                foreach (VehicleType type in Enum.GetValues(typeof(VehicleType)))
                {
                    // The index also stops at the level count: three levels with an unlock count
                    // of five unlock indices 0 to 2.
                    for (int i = 0; i < unlockedLevelCount && i < modeScores.Count; i++)
                    {
                        LevelScoreData levelScoreData = new LevelScoreData();
                        levelScoreData.LevelState = LevelState.Unlocked;
                        modeScores[i][type] = levelScoreData;
                    }
                }

            scores.ModeScores = modeScores;

            SaveModeScores(scores, gameMode, gameDifficulty);

            return scores;
        }

        // Needed when new levels are added
        private ScoresData MatchScoresWithLevelCount(ScoresData scores, GameMode mode, GameDifficulty difficulty)
        {
            string[] levelList = LevelDataManager.Instance.GetLevelList(mode);
            if (levelList.Length > scores.ModeScores.Count) // Scoredata has less levels
            {
                // Counted before appending; the caller only passes non-empty data, so
                // prevLevelCount - 1 is a valid index.
                int prevLevelCount = scores.ModeScores.Count;
                for (int i = scores.ModeScores.Count; i < levelList.Length; i++)
                {
                    scores.ModeScores.Add(new Dictionary<VehicleType, LevelScoreData>());
                }

                // Each vehicle type that earned at least one star on the last old level gets the
                // first new level unlocked. With 10 stored levels and 12 in the list, index 10 is
                // unlocked and index 11 stays empty.
                Dictionary<VehicleType, LevelScoreData> prevLevelScores = scores.ModeScores[prevLevelCount - 1];
                foreach (VehicleType type in prevLevelScores.Keys)
                {
                    LevelScoreData levelScoreData = prevLevelScores[type];
                    if (levelScoreData != null)
                    {
                        if (levelScoreData.StarCount > 0)
                        {
                            LevelScoreData newLevelScoreData = new LevelScoreData();
                            newLevelScoreData.LevelState = LevelState.Unlocked;
                            scores.ModeScores[prevLevelCount][type] = newLevelScoreData;
                        }
                    }
                    // The save runs once per vehicle type on the last old level; if that level has
                    // no entries, the appended levels stay only in memory until a later save.
                    SaveModeScores(scores, mode, difficulty);
                }

                return scores;
            }
            else
            {
                // Data with as many levels as the list, or more, is returned unchanged, and
                // surplus entries are kept.
                return scores;
            }
        }

        /// <summary>
        /// Goes through every mode, difficulty, level and vehicle type. It creates missing entries
        /// and turns Locked ones into Unlocked; entries in any other state keep that state.
        /// </summary>
        public void UnlockAllLevels()
        {
            foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
            {
                foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
                {
                    ScoresData cachedScores = LoadModeScoresRaw(mode, difficulty);
                    List<Dictionary<VehicleType, LevelScoreData>> modeScores = cachedScores.ModeScores;
                    if (modeScores != null)
                    {
                        foreach (var levelScores in modeScores)
                        {
                            foreach (VehicleType type in Enum.GetValues(typeof(VehicleType)))
                            {
                                LevelScoreData levelScoreData;
                                if (levelScores.TryGetValue(type, out levelScoreData) == false)
                                {
                                    levelScoreData = levelScores[type] = new LevelScoreData();
                                }
                                if (levelScoreData.LevelState == LevelState.Locked)
                                {
                                    levelScoreData.LevelState = LevelState.Unlocked;
                                }
                            }
                        }
                    }

                    SaveModeScores(cachedScores, mode, difficulty);
                }
            }

            // The event fires once, after every pair has been saved.
            OnAllLevelsUnlocked();
        }

        /// <summary>
        /// Unlocks one level for the vehicle types that ScoreRules links to the given type, saves
        /// the data and raises LevelUnlocked.
        /// </summary>
        public void UnlockLevel(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType, int levelIndex)
        {
            ScoresData cachedScores = LoadModeScoresRaw(gameMode, gameDifficulty);
            List<Dictionary<VehicleType, LevelScoreData>> modeScores = cachedScores.ModeScores;

            // An out-of-range index returns before any save or event.
            if (levelIndex < 0 || levelIndex >= modeScores.Count)
            {
                return;
            }

            VehicleType[] vehicleTypes = ScoreRules.GetVehiclesForLevelUnlock(vehicleType);
            foreach (VehicleType type in vehicleTypes)
            {
                LevelScoreData levelScoreData;
                if (modeScores[levelIndex].TryGetValue(type, out levelScoreData) == false)
                {
                    levelScoreData = new LevelScoreData();
                    modeScores[levelIndex][type] = levelScoreData;
                }
                // Set unconditionally, so an entry in any state becomes Unlocked.
                levelScoreData.LevelState = LevelState.Unlocked;
            }

            SaveModeScores(cachedScores, gameMode, gameDifficulty);

            // The event carries the requested vehicle type, not each type that was unlocked.
            OnLevelUnlocked(gameMode, gameDifficulty, vehicleType, levelIndex);
        }

        /// <summary>
        /// Across every mode and difficulty, unlocks the levels whose config names this vehicle
        /// type, then saves each pair and raises AllLevelsUnlocked.
        /// </summary>
        public void UnlockLevelsWithVehicleType(VehicleType vehicleType)
        {
            foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
            {
                foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
                {
                    ScoresData cachedScores = LoadModeScoresRaw(mode, difficulty);
                    List<Dictionary<VehicleType, LevelScoreData>> modeScores = cachedScores.ModeScores;

                    GameModeConfig modeConfig;
                    // Pairs whose mode has no config entry, or no level config, are only saved.
                    if (modeScores != null && GameConfigDataManager.Instance.Config.ModeConfigs.TryGetValue(mode, out modeConfig))
                    {
                        if (modeConfig.LevelsConfig != null && modeConfig.LevelsConfig.Count > 0)
                        {
                            var sortedLevels = new List<KeyValuePair<string, ModeLevelConfig>>(modeConfig.LevelsConfig);
                            // Config keys compare as strings, and the sorted position is used as
                            // the level index. Key order must therefore match level order, and the
                            // config must not list more levels than the score data holds.
                            sortedLevels.Sort((x, y) => x.Key.CompareTo(y.Key));

                            for (int i = 0; i < sortedLevels.Count; i++)
                            {
                                if (sortedLevels[i].Value.VehicleType == vehicleType)
                                {
                                    LevelScoreData levelScoreData;
                                    // A level with entries unlocks whichever entry the dictionary
                                    // enumerates first, which need not be this vehicle type's;
                                    // only an empty level gets a new entry under this type.
                                    if (modeScores[i].Count > 0)
                                    {
                                        levelScoreData = modeScores[i][modeScores[i].Keys.First()];
                                    }
                                    else
                                    {
                                        levelScoreData = new LevelScoreData();
                                        modeScores[i][vehicleType] = levelScoreData;
                                    }
                                    if (levelScoreData.LevelState == LevelState.Locked)
                                    {
                                        levelScoreData.LevelState = LevelState.Unlocked;
                                    }
                                }
                            }
                        }
                    }

                    SaveModeScores(cachedScores, mode, difficulty);
                }
            }

            // Raises the same event as UnlockAllLevels, once, after all pairs are saved.
            OnAllLevelsUnlocked();
        }

        /// <summary>
        /// The null check raises the event only when it has subscribers.
        /// </summary>
        private void OnLevelUnlocked(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType vehicleType, int levelIndex)
        {
            if (LevelUnlocked != null)
            {
                LevelUnlocked(gameMode, gameDifficulty, vehicleType, levelIndex);
            }
        }

        private void OnAllLevelsUnlocked()
        {
            if (AllLevelsUnlocked != null)
            {
                AllLevelsUnlocked();
            }
        }
    }
}
