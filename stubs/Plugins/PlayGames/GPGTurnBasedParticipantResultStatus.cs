// Stand-in for the Play Games plugin: GPGTurnBasedParticipantResultStatus, whose values come from the native side as numbers.
public enum GPGTurnBasedParticipantResultStatus
{
}
