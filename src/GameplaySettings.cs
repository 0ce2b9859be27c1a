/*
 * Serializable tool settings naming the level, scenery, game mode, difficulty and vehicle type to
 * play.
 */
using UnityEngine;

[System.Serializable]
public class GameplaySettings : ToolSettings {

	public static readonly string settingsAsset = "GameplaySettings.asset";

	public string levelName;
	public string sceneryName;
	public GameMode gameMode;
	public GameDifficulty gameDifficulty;
	public VehicleType vehicleType;

}
