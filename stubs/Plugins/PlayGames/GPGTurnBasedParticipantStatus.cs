// Stand-in for the Play Games plugin: GPGTurnBasedParticipantStatus, whose values come from the native side as numbers.
public enum GPGTurnBasedParticipantStatus
{
}
