/*
 * Toggles the loaded car's wipers on each button press and turns the button half a turn; the car
 * reference is set when the game manager reports a loaded vehicle.
 */
using UnityEngine;

public class WipersCommand : ButtonCommand
{
	private Car _car;

	private void Start()
	{
		ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded += Init;
	}

	private void Init()
	{
		_car = (Car)ParkingGame.Gameplay.GameManager.Instance.Vehicle;
	}


	protected override void HandlePressed(Button button)
	{
		_car.Wipers = !_car.Wipers;
		transform.Rotate(0, 0, 180f);
	}
}
