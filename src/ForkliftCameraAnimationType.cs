/// <summary>
/// Forklift camera animation choice: none, left or right.
/// </summary>
public enum ForkliftCameraAnimationType {
	NoAnimation,
	Left,
	Right
}
