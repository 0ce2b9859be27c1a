// Stand-in for the Android-native plugin: GPGameRequestType, whose values come from the native side as numbers.
public enum GPGameRequestType
{
}
