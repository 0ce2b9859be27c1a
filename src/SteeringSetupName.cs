/// <summary>
/// Six setups, Car 0 to Spaceship 5; VehicleSteeringSettings stores one of them.
/// </summary>
public enum SteeringSetupName
{
	Car,
	Boat,
	Forklift,
	Airplane,
	Helicopter,
	Spaceship
}
