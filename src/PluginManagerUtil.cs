using System.Collections.Generic;
using MelveTia;

/// <summary>
/// Typed reads of remote config parameters. A missing or unparsable value gives the default.
/// </summary>
public static class PluginManagerUtil
{
	public static int GetRemoteParameterInt(string key, int defaultValue)
	{
		int value;
		if (int.TryParse(PluginManager.GetRemoteParameter(key).Trim(), out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static float GetRemoteParameterFloat(RemoteParamName key, float defaultValue)
	{
		float value;
		if (float.TryParse(PluginManager.GetRemoteParameter(key.ToString()).Trim().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static int[] GetRemoteParamIntArray(RemoteParamName key)
	{
		return GetRemoteParamIntArray(key.ToString());
	}

	/// <summary>
	/// A list of whole numbers separated by ';' or ','; null when the parameter is not set or an
	/// entry is not a number.
	/// </summary>
	public static int[] GetRemoteParamIntArray(string key)
	{
		string[] items = PluginManager.GetRemoteParameter(key).SplitWithoutEmpty(';', ',');
		if (items.Length == 0)
		{
			return null;
		}
		List<int> values = new List<int>();
		for (int i = 0; i < items.Length; i++)
		{
			int value;
			if (!int.TryParse(items[i].Trim(), out value))
			{
				return null;
			}
			values.Add(value);
		}
		return values.ToArray();
	}
}
