/*
 * Two lane sides: Right and Left.
 */
namespace ParkingGame.Traffic_v2
{
	public enum TrafficLine
	{
		Right,
		Left
	}
}
