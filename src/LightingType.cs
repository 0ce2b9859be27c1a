/// <summary>
/// Three lighting types; NONE is the default value 0.
/// </summary>
public enum LightingType
{
	NONE,
	BAKED,
	REALTIME
}
