/*
 * Two road-end actions: Despawn and Loop.
 */
namespace ParkingGame.Traffic_v2
{
	public enum RoadEndAction
	{
		Despawn,
		Loop
	}
}
