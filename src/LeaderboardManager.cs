/*
 * Turns game parameters into a leaderboard ID and passes score reports and leaderboard display
 * requests to PluginManager. The singleton is created on first access, and its constructor fills a
 * dictionary from difficulty to leaderboard. Every public ID builder funnels into the private
 * difficulty lookup, so mode, vehicle and level never change the result. A difficulty missing from
 * the dictionary falls back to leaderboard_Normal.
 */
using ParkingGame.Gameplay;
using Settings;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardManager
{
    public class IntConstrains
    {
        public int min;
        public int max;
        public bool IsConstrained(int value)
        {
            // Both bounds are inclusive: with min 1 and max 3, the values 1 and 3 pass and 4
            // fails.
            return value >= min && value <= max;
        }
    }
    public enum LeaderboardName
    {
        /// <summary>
        /// The member names themselves become the IDs through ToString, so renaming one changes the
        /// leaderboard it targets.
        /// </summary>
        leaderboard_Normal, leaderboard_Kids, leaderboard_Fun, leaderboard_Baby
    }

    private readonly Dictionary<GameDifficulty, LeaderboardName> difficultyLeaderboards;
    private static LeaderboardManager instance;
    public static LeaderboardManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LeaderboardManager();
            }
            return instance;
        }
    }

    public void RegisterScore(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType carType, string levelName, int score)
    {
        PluginManager.ReportScore(score, CreateLeaderboardID(gameMode, gameDifficulty, carType, levelName));
    }

    public void ShowLeaderboard()
    {
        // A null ID is sent through the branch below that passes string.Empty to PluginManager.
        ShowLeaderboard(null);
    }

    public void ShowLeaderboard(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType carType, string levelName)
    {
        ShowLeaderboard(CreateLeaderboardID(gameMode, gameDifficulty, carType, levelName));
    }

    public void ShowLeaderboard(string leaderboardID)
    {
        if (leaderboardID == null)
        {
            PluginManager.ShowLeaderboard(string.Empty);
        }
        else
        {
            PluginManager.ShowLeaderboard(leaderboardID);
        }
    }

    public string GetSectionName(string levelName, GameMode gameMode)
    {
        return "Desert";
    }

    public string GetCurrentLeaderboardID()
    {
        // Builds the ID from the level settings currently held in GameSettings.
        return CreateLeaderboardID(GameSettings.Instance.levelSettings.GameMode, GameSettings.Instance.levelSettings.GameDifficulty,
           GameSettings.Instance.levelSettings.VehicleType, GameSettings.Instance.levelSettings.LevelName);
    }

    public string CreateLeaderboardID(GameMode gameMode, GameDifficulty gameDifficulty, VehicleType carType, string levelName)
    {
        // gameMode, carType and levelName are not used.
        return CreateLeaderboardID(gameDifficulty, carType);
    }

    private string CreateLeaderboardID(GameDifficulty gameDifficulty, VehicleType carType)
    {
        LeaderboardName leaderboardName;
        if (difficultyLeaderboards.TryGetValue(gameDifficulty, out leaderboardName))
        {
            // For example, GameDifficulty.Kids yields "leaderboard_Kids".
            return leaderboardName.ToString();
        }
        else
        {
            return LeaderboardName.leaderboard_Normal.ToString();
        }
    }

    public LeaderboardManager()
    {
        difficultyLeaderboards = new Dictionary<GameDifficulty, LeaderboardName>();
        // Dictionary.Add throws on a duplicate key, so each difficulty can be listed only once.
        difficultyLeaderboards.Add(GameDifficulty.Normal, LeaderboardName.leaderboard_Normal);
        difficultyLeaderboards.Add(GameDifficulty.Kids, LeaderboardName.leaderboard_Kids);
        difficultyLeaderboards.Add(GameDifficulty.Fun, LeaderboardName.leaderboard_Fun);
        difficultyLeaderboards.Add(GameDifficulty.Baby, LeaderboardName.leaderboard_Baby);
    }
}
