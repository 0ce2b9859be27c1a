// Stand-in for the Android-native plugin: GPBoardTimeSpan, whose values come from the native side as numbers.
public enum GPBoardTimeSpan
{
}
