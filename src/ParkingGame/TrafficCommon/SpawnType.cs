/*
 * Two spawn kinds: Certain and Optional.
 */
namespace ParkingGame.TrafficCommon
{
	public enum SpawnType
	{
		Certain,
		Optional
	}
}
