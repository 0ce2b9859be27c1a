/*
 * Display state of a GPS arrow, stored in GPSArrowData.state.
 */
namespace ParkingGame.Traffic_v2
{
	public enum ArrowState
	{
		Default,
		Midlight,
		Highlight,
		MidlightAfter
	}
}
