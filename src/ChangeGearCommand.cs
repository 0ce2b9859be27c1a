/*
 * A button press shifts the current vehicle's drivetrain one gear up or down, chosen by increase;
 * with no vehicle nothing happens.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class ChangeGearCommand : ButtonCommand
{
	public bool increase = true;
	protected override void HandlePressed (Button button)
	{
        if(GameManager.Instance.Vehicle != null)
        {
			Drivetrain drivetrain = ((Car)GameManager.Instance.Vehicle).Drivetrain;
			drivetrain.Shift(increase ? drivetrain.gear + 1 : drivetrain.gear - 1);
        }
	}
}
