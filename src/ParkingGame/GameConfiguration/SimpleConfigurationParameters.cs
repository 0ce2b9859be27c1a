/*
 * GameConfig reads each member's value under the member's name.
 */
namespace ParkingGame.GameConfiguration {
	public enum SimpleConfigurationParameters {
		LevelUnlockInterval
	}
}
