/// <summary>
/// Two values: Left is 0 and Right is 1.
/// </summary>
public enum SteeringHand
{
	Left,
	Right
}
