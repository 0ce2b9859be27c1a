/*
 * Kind of a TrafficLineGroup; only Traffic groups feed the GPS data.
 */
namespace ParkingGame.Traffic_v2
{
	public enum PointType
	{
		Traffic,
		Pavement,
		PavementConnector
	}
}
