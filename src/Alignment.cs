/// <summary>
/// Axis a list or slider runs along; the value is the Vector3 component index.
/// </summary>
public enum Alignment
{
	Horizontal,
	Vertical
}
