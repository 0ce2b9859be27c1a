/*
 * Achievement names; Achievement01 is the only member and the default.
 */
namespace ParkingGame.Achievements {
	public enum AchievementName {
		Achievement01
	}
}
