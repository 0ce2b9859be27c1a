/*
 * When pressed, opens the leaderboard for the current level settings' game mode, difficulty,
 * vehicle type and level name.
 */
using UnityEngine;

public class OpenCurrentLeaderbordsCommand : ButtonCommand {

	void Start () {
	
	}

	protected override void HandlePressed (Button button)
	{
		base.HandlePressed (button);

		LeaderboardManager.Instance.ShowLeaderboard (Settings.GameSettings.Instance.levelSettings.GameMode, Settings.GameSettings.Instance.levelSettings.GameDifficulty, Settings.GameSettings.Instance.levelSettings.VehicleType, Settings.GameSettings.Instance.levelSettings.LevelName);
	}
}
