/// <summary>
/// Two landing gear states; isShow is the default value 0.
/// </summary>
public enum LandingGearState {
	isShow,
	isHide
}
