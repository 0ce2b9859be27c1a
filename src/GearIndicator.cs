/*
 * Shows states[0] when the gear stick's state converts to false and states[1] when true,
 * refreshing on every StateChange and whenever enabled.
 */
using UnityEngine;

public class GearIndicator : MonoBehaviour
{
	public GearStick gearStick;

	public GameObject[] states;

	private void Awake()
	{
		gearStick.StateChange += HandleGearStickStateChange;
	}

	private void OnEnable()
	{
		HandleGearStickStateChange(gearStick.State, gearStick.LastState);
	}

	private void HandleGearStickStateChange(int state, int lastState)
	{
		if (states != null && states.Length > 1)
		{
			states[0].SetActive(!ParkingGame.Util.IntToBool(gearStick.State));
			states[1].SetActive(ParkingGame.Util.IntToBool(gearStick.State));
		}
	}
}
