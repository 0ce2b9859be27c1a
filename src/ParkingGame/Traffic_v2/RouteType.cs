/*
 * Two route kinds: Predefined and Inteligent.
 */
namespace ParkingGame.Traffic_v2
{
	public enum RouteType
	{
		Predefined,
		Inteligent
	}
}
