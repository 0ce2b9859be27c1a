/*
 * Ties a switch button to a remote float preference stored as 0 or 1. Awake seeds the button's
 * default state from the stored value, each toggle writes the value back, and every level load
 * reapplies the current state through SetValue, which does nothing here and is meant to be
 * overridden by subclasses.
 */
using UnityEngine;

public class FloatPrefSwitchButtonCommand : SwitchButtonCommand
{
	public PrefNames pref;

	protected override void Awake()
	{
		base.Awake();
		
		float storedValue=PluginAgents.RemotePrefsAgent.GetFloat(pref.ToString(), ParkingGame.Util.BoolToInt(button.defaultState));
		// Any nonzero stored value counts as on.
		button.defaultState=storedValue!=0f;
	}

	void Start()
	{
		if(ParkingGame.Gameplay.GameManager.Instance!=null)
		{
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded+=HandleLevelLoaded;
		}
	}

	void OnDestroy()
	{
		if(ParkingGame.Gameplay.GameManager.Instance!=null)
		{
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded-=HandleLevelLoaded;
		}
	}

	void HandleLevelLoaded ()
	{
		SetValue(button.State);
	}

	protected virtual void SetValue(bool val)
	{
	}

	protected override void HandleButtonStateChange (bool isOn, SwitchButton button)
	{
		base.HandleButtonStateChange(isOn, button);
		PluginAgents.RemotePrefsAgent.SetFloat(pref.ToString(), ParkingGame.Util.BoolToInt(isOn));
		SetValue(isOn);
	}
}
