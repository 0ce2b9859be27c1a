/// <summary>
/// Two values: Sound is 0 and Music is 1.
/// </summary>
public enum PrefNames
{
	Sound,
	Music
}
