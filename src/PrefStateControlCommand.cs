using UnityEngine;
using ParkingGame.Gameplay;

/// <summary>
/// a button state is changed via a certain pref. On game start the default state will be applied to the button before checking if the state really exists
/// </summary>
public class PrefStateControlCommand : StateControlCommand {
	
	public PrefNamesInt pref;
	
	protected override void Awake () {
		base.Awake();
		// The remote pref is read as the default state, falling back to the value set in the
		// scene.
		controll.defaultState = PluginAgents.RemotePrefsAgent.GetInt(pref.ToString(), controll.defaultState);
		if(GameManager.Instance != null) {
			GameManager.Instance.LevelLoaded += HandleLevelLoaded;
		}
	}

	void HandleLevelLoaded() {
		SetValue(controll.State);
	}

	protected virtual void SetValue(int val) {}
	
	/// <summary>
	/// Every state change is saved to the pref and applied at once; on level load, the stored state
	/// is applied again.
	/// </summary>
	override protected void HandleControllStateChange(int state, int lastState) {
		base.HandleControllStateChange(state,lastState);
		PluginAgents.RemotePrefsAgent.SetInt(pref.ToString(),state);
		SetValue(state);
	}
}
