/*
 * Switch button that also sets the AudioManager volume for pref to valueOn scaled by
 * ParkingGame.Util.BoolToInt of the switch state.
 */
using UnityEngine;

public class AudioSwitchButtonCommand : FloatPrefSwitchButtonCommand
{
	public float valueOn = 1;

	override protected void SetValue(bool val)
	{
		base.SetValue (val);
		AudioManager.Instance.ChangeVolume (pref, valueOn * ParkingGame.Util.BoolToInt (val));
	}
}
