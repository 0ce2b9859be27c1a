// Stand-in for the Play Games plugin: GPGQuestMilestoneState, whose values come from the native side as numbers.
public enum GPGQuestMilestoneState
{
}
