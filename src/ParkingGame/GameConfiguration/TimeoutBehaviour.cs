/*
 * What TimeSettings does at timeout; EndGame is the default value.
 */
namespace ParkingGame.GameConfiguration {
	public enum TimeoutBehaviour {
		EndGame,
		DoNothing
	}
}
