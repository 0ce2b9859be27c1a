using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static access to the platform plugin manager. The first use creates the manager for the running
/// platform (the editor's in the editor, Android's otherwise) together with its XmlLoader, and
/// initializes it; parameters missing from the config read as an empty string.
/// </summary>
public static class PluginManager
{
	private static PlatformPluginManager instance;

	private static bool creating;

	public static IPlatformPluginManager Instance
	{
		get
		{
			Init();
			return instance;
		}
	}

	public static void Init()
	{
		if (instance != null || creating)
		{
			return;
		}

		creating = true;
		try
		{
			GameObject go = new GameObject("PluginManager");
			Object.DontDestroyOnLoad(go);
			go.AddComponent<XmlLoader>().Init();
			if (Application.isEditor)
			{
				instance = go.AddComponent<EditorPluginManager>();
			}
			else
			{
				instance = go.AddComponent<AndroidPluginManager>();
			}
			instance.Initialize();
		}
		finally
		{
			creating = false;
		}
	}

	public static bool IsPluginManagerReady
	{
		get { return Instance != null && Instance.IsPluginManagerReady; }
	}

	public static bool isAmazonBuild()
	{
		return GetLocalParameter("AMAZON_BUILD").ToUpper() == "TRUE";
	}

	public static string GetRemoteParameter(string key)
	{
		return Instance != null ? Lookup(Instance.RemoteParameters, key) : string.Empty;
	}

	public static string GetLocalParameter(string key)
	{
		return Instance != null ? Lookup(Instance.LocalParameters, key) : string.Empty;
	}

	/// <summary>
	/// The remote value when the remote config sets one, else the local one.
	/// </summary>
	public static string GetParameter(string key)
	{
		string value = GetRemoteParameter(key);
		if (value != string.Empty)
		{
			return value;
		}
		return GetLocalParameter(key);
	}

	public static void InitInapps(string[] keys)
	{
		if (Instance != null)
		{
			Instance.InitInapps(keys);
		}
	}

	public static void BuyInapp(string key, bool isConsumable)
	{
		if (Instance != null)
		{
			Instance.BuyInapp(key, isConsumable);
		}
	}

	public static bool IsInappBought(string key)
	{
		return Instance != null && Instance.IsInappBought(key);
	}

	public static bool IsInappLock(string key)
	{
		return Instance != null && Instance.IsInappLock(key);
	}

	public static void ShowPopup(string title, string message, string[] buttons)
	{
		if (Instance != null)
		{
			Instance.ShowPopup(title, message, buttons);
		}
	}

	public static bool IsSocialGamingSignedIn()
	{
		return Instance != null && Instance.IsSocialGamingSignedIn();
	}

	public static bool CanShowRateThisApp()
	{
		return Instance != null && Instance.CanShowRateThisApp();
	}

	/// <summary>
	/// An empty id shows all the leaderboards.
	/// </summary>
	public static void ShowLeaderboard(string leaderboardId)
	{
		if (Instance != null)
		{
			Instance.ShowLeaderboard(leaderboardId, default(LeaderboardTimeScope));
		}
	}

	public static void ReportScore(int score, string leaderboardId)
	{
		if (Instance != null)
		{
			Instance.ReportScore(score, leaderboardId);
		}
	}

	private static string Lookup(Dictionary<string, string> parameters, string key)
	{
		string value;
		if (parameters != null && key != null && parameters.TryGetValue(key, out value) && value != null)
		{
			return value;
		}
		return string.Empty;
	}
}
