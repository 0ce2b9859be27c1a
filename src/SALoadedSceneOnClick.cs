/*
 * Loads the level named by levelName when the click action fires.
 */
using UnityEngine;

public class SALoadedSceneOnClick : SAOnClickAction  {

	public string levelName;
	
	protected override void OnClick() {
		SA_Singleton<SALevelLoader>.instance.LoadLevel(levelName);
	}
}
