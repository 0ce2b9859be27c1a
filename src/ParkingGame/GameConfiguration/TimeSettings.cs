/*
 * Time rules of a GameConfig; new ones start at multiplier 1, Decrease, EndGame.
 */
namespace ParkingGame.GameConfiguration {
	public class TimeSettings {
		public float TimeLimitMultiplier {get; set;}
		public TimeFlow TimeFlow {get; set;}
		public TimeoutBehaviour TimeoutBehaviour {get; set;}

		public TimeSettings() {
			TimeLimitMultiplier = 1f;
		}
	}
}
