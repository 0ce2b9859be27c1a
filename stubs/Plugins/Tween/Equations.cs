// Stand-in for the tween easing library: easing equations over a start value, a change and a duration.
using System;
using UnityEngine;

public static class Equations
{
	/// <summary>
	/// Value at time t of a tween from start to start + change lasting duration. Times outside
	/// 0..duration hold the nearer end; a duration of zero or less gives the end at once.
	/// </summary>
	public static float ChangeFloat(float t, float start, float change, float duration, Ease ease)
	{
		return start + change * Fraction(t, duration, ease);
	}

	public static Vector3 ChangeVector(float t, Vector3 start, Vector3 change, float duration, Ease ease)
	{
		float f = Fraction(t, duration, ease);
		return new Vector3(start.x + change.x * f, start.y + change.y * f, start.z + change.z * f);
	}

	public static Color ChangeColor(float t, Color start, Color change, float duration, Ease ease)
	{
		float f = Fraction(t, duration, ease);
		return new Color(start.r + change.r * f, start.g + change.g * f, start.b + change.b * f, start.a + change.a * f);
	}

	/// <summary>
	/// The eased share of the change at time t: 0 at the start, 1 at the end. Elastic easing
	/// overshoots 1 on the way.
	/// </summary>
	static float Fraction(float t, float duration, Ease ease)
	{
		if (duration <= 0f || t >= duration)
		{
			return 1f;
		}
		if (t <= 0f)
		{
			return 0f;
		}
		double p = t / duration;
		switch (ease)
		{
			case Ease.EaseInExpo:
				return (float)Math.Pow(2.0, 10.0 * (p - 1.0));
			case Ease.EaseOutExpo:
				return (float)(1.0 - Math.Pow(2.0, -10.0 * p));
			case Ease.EaseInCirc:
				return (float)(1.0 - Math.Sqrt(1.0 - p * p));
			case Ease.EaseOutElastic:
				const double period = 0.3;
				return (float)(Math.Pow(2.0, -10.0 * p) * Math.Sin((p - period / 4.0) * (2.0 * Math.PI) / period) + 1.0);
			default:
				return (float)p;
		}
	}
}
