/*
 * Toggles one side's blinkers on the current vehicle when pressed. It switches the opposite side
 * off first, so a press leaves at most one side lit, and it ignores vehicles that are not a Car.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class BlinkersCommand : ButtonCommand
{
    public bool left;

	protected override void HandlePressed(Button button)
	{
		if(GameManager.Instance.Vehicle != null)
		{
			Car car = GameManager.Instance.Vehicle as Car;
			if(car == null)
				return;
			if(left)
			{
				car.RightBlinkers = false;
				car.LeftBlinkers = !car.LeftBlinkers;
			}
			// Right
			else
			{
				car.LeftBlinkers = false;
				car.RightBlinkers = !car.RightBlinkers;
			}
		}
	}
}
