/// <summary>
/// Left is -1 and Right is 1, so they work as signs. Straight is 2, outside that range.
/// </summary>
public enum Direction
{
	Left = -1,
	None = 0,
	Right = 1,
	Straight = 2
}
