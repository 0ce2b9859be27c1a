// Stand-in for the Android-native plugin: the type of a Play Games achievement.
public enum GPAchievementType
{
	TYPE_STANDARD,
	TYPE_INCREMENTAL
}
