// Stand-in for the Android-native plugin: GP_GamesStatusCodes, whose values come from the native side as numbers.
public enum GP_GamesStatusCodes
{
}
