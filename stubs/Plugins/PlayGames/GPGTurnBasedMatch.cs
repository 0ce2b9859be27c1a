// Stand-in for the Play Games plugin: a turn-based match; with social signed out none is ever filled in.
public class GPGTurnBasedMatch
{
}
