// Stand-in for the Play Games plugin: GPGQuestState, whose values come from the native side as numbers.
public enum GPGQuestState
{
}
