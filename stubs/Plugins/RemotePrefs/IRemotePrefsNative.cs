// Stand-in for the native cloud-prefs plugin: the native prefs store.
namespace RemotePrefs
{
	public interface IRemotePrefsNative
	{
		bool isAvailable { get; }

		void SetString(string key, string value);
		void SetInt(string key, int value);
		void SetFloat(string key, float value);

		string GetString(string key, string defaultValue);
		int GetInt(string key, int defaultValue);
		float GetFloat(string key, float defaultValue);

		void ResetAllValues();
		void Synchronize();
	}
}
