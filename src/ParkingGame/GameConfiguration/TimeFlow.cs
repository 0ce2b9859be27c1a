/*
 * Direction of TimeSettings' time flow; a new TimeSettings leaves Decrease.
 */
namespace ParkingGame.GameConfiguration {
	public enum TimeFlow {
		Decrease,
		Increase,
		Standing
	}
}
