/// <summary>
/// Two values, buttons 0 and tilt 1, named in lower case.
/// </summary>
public enum SteeringType {
	buttons,
	tilt
}
