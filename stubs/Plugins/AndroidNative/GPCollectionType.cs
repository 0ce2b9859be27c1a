// Stand-in for the Android-native plugin: GPCollectionType, whose values come from the native side as numbers.
public enum GPCollectionType
{
}
