/*
 * Three pavement connection kinds: Simple, NoRestrictions and Lights.
 */
namespace ParkingGame.Traffic_v2
{
	public enum PavementConnectionType
	{
		Simple,
		NoRestrictions,
		Lights
	}
}
