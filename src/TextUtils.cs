using System.Globalization;
using UnityEngine;

/// <summary>
/// Text formatting shared by labels, HUD and end screens.
/// </summary>
public static class TextUtils
{
	public static string ApplyDisplayMode(string text, TextDisplayMode displayMode)
	{
		if (text == null)
		{
			return text;
		}
		switch (displayMode)
		{
			case TextDisplayMode.ForceUpper:
				return text.ToUpper();
			case TextDisplayMode.ForceLower:
				return text.ToLower();
			default:
				return text;
		}
	}

	/// <summary>
	/// Seconds as minutes, seconds and hundredths, e.g. 65.4 gives "1:05.40". Negative times show as
	/// zero.
	/// </summary>
	public static string TimeFormater(float time)
	{
		int hundredths = Mathf.RoundToInt(Mathf.Max(0f, time) * 100f);
		int minutes = hundredths / 6000;
		int seconds = (hundredths / 100) % 60;
		return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}.{2:00}", minutes, seconds, hundredths % 100);
	}

	public static string IntFormater(float value)
	{
		return Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Groups the thousands of a whole amount, e.g. "12500" gives "12,500"; text that is not a whole
	/// number is returned unchanged.
	/// </summary>
	public static string CurrencyFormater(string text)
	{
		long value;
		if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}
		return text;
	}
}
