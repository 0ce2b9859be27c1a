/*
 * Side of a crossing that a TrafficLineGroup enters from or leaves by.
 */
namespace ParkingGame.Traffic_v2
{
	public enum CrossroadSide
	{
		Bottom,
		Right,
		Top,
		Left
	}
}
