/*
 * Ways a run is scored; a new GameConfig leaves Time.
 */
namespace ParkingGame.GameConfiguration {
	public enum ScoringMode {
		Time,
		ReversedTime,
		Drift,
		Comfort
	}
}
