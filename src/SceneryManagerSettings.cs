/*
 * Serializable scenery tool settings: panel fold states plus the last selected scenery index and
 * name, saved under settingsAsset.
 */
using UnityEngine;

[System.Serializable]
public class SceneryManagerSettings : ToolSettings
{
	public static readonly string settingsAsset = "SceneManagerSettings.asset";
	
	public bool showMain = true;
	public bool showSave = true;
	public bool showLoad = true;
	public bool showMisc = false;
	
	public int lastSelectedScenery = 0;
	public string sceneryName = "";
}
