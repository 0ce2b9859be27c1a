/*
 * Serializable editor tool settings for a game configuration view. They hold visibility flags for
 * each section, per-mode and per-level visibility entries, the selected game mode and the last
 * selected config view. settingsAsset gives the file name of the asset they are kept in.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameConfigSettings : ToolSettings
{
	public GameMode gameMode;

	public bool globalVisible = true;
	public bool modesVisible = true;
	public bool levelsVisible = true;
	public bool timeSettingsVisible = true;
	public bool scoringVisible = true;
	public bool miscVisible = true;
	public bool modesSettingsVisible = true;
	public bool customParamsVisible = true;
	
	public List<ModeVisible> modeVisible = new List<ModeVisible>();

	/// <summary>
	/// Stores last clicked config view tool, and upon coming back returns to it
	/// </summary>
	public string lastSelectedConfigView = string.Empty;

	public static readonly string settingsAsset = "GameConfigSettings.asset";

	[Serializable]
	public class ModeVisible
	{
		public GameMode gameMode;
		public bool modeCustomVisible;
		/// <summary>
		/// Has no initializer, so it stays null until assigned.
		/// </summary>
		public List<LevelVisible> levels;
	}

	[Serializable]
	public class LevelVisible
	{
		public string levelName;
		public bool levelGlobalVisible;
		public bool levelCustomVisible;
	}
}
