/*
 * Two preferred-vehicle choices: Random or Defined.
 */
namespace ParkingGame.TrafficCommon
{
	public enum PreferedVehicle
	{
		Random,
		Defined
	}
}
