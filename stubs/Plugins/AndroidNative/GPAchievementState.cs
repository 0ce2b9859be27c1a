// Stand-in for the Android-native plugin: the state of a Play Games achievement.
public enum GPAchievementState
{
	STATE_UNLOCKED,
	STATE_REVEALED,
	STATE_HIDDEN
}
