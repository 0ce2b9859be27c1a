// Stand-in for the Play Games plugin: a player's public data; with social signed out none is ever filled in.
public class GPGPlayerInfo
{
}
