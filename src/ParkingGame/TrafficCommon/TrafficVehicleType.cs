/*
 * Traffic vehicle kinds; Car0 is the only member.
 */
namespace ParkingGame.TrafficCommon
{
	public enum TrafficVehicleType
	{
		Car0
	}
}
