// Stand-in for the tween easing library: the easing curves the game names.
public enum Ease
{
	EaseInExpo,
	EaseOutExpo,
	EaseInCirc,
	EaseOutElastic
}
