// Stand-in for the native cloud-prefs plugin: without a device the cloud store is unavailable; it keeps nothing and reads give the default.
namespace RemotePrefs
{
	public class RemotePrefsAndroid : IRemotePrefsNative
	{
		public bool isAvailable
		{
			get
			{
				return false;
			}
		}

		public void SetString(string key, string value)
		{
		}

		public void SetInt(string key, int value)
		{
		}

		public void SetFloat(string key, float value)
		{
		}

		public string GetString(string key, string defaultValue)
		{
			return defaultValue;
		}

		public int GetInt(string key, int defaultValue)
		{
			return defaultValue;
		}

		public float GetFloat(string key, float defaultValue)
		{
			return defaultValue;
		}

		public void ResetAllValues()
		{
		}

		public void Synchronize()
		{
		}
	}
}
