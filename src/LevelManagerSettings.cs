/*
 * Serializable settings for a level-management tool, stored under the asset name in settingsAsset.
 * They hold the last selections, the intro camera animation overrides, and the mode, vehicle and
 * difficulty of the edited level.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelManagerSettings : ToolSettings
{

	public static readonly string settingsAsset = "LevelManagerSettings.asset";

	public float timeLimit;
	public int lastSelectedLevel;
	[HideInInspector]
	public string lastLevelParametersSerialized = string.Empty;
	public string lastSelectedLevelView = string.Empty;
	public int lastSelectedIntroCameraAnim;
	public string lastSelectedIntroCameraAnimation;

	public bool enableIntroCameraAnim;
	public bool enableOverwriteCameraAnimData;
	public float yawAngleStart;
	public float distanceStart;
	public TransformValue targetOffsetStart;
	public float pitchAngleStart;

	public int lastSelectedScene;

	public float targetTime = 1000;

	public bool showDifferentType;

	public string selectedLevelType;
	public string levelName;
	public GameMode gameMode;
	public VehicleType vehicleType;
	public GameDifficulty gameDifficulty;

	/// <summary>
	/// Toggles for which sections of the tool are shown; the main panel, save, load and settings
	/// sections start visible, and the other two start hidden.
	/// </summary>
	[Serializable]
	public class LevelElementSwitches
	{
		public bool showMisc;
		public bool modeConfig;
		public bool mainPanel = true;
		public bool showSave = true;
		public bool showLoad = true;
		public bool showSettings = true;
	}

	public LevelElementSwitches levelSwitches;
}
