/*
 * Declares the platform services: in-app purchase setup, buying and lock checks, remote and local
 * parameter tables, native popups, social sign-in, rate-app checks and leaderboards.
 */
using System.Collections.Generic;

/// <summary>
/// The platform plugin manager's contract; PlatformPluginManager implements it for each platform.
/// </summary>
public interface IPlatformPluginManager
{
	bool IsPluginManagerReady { get; }

	Dictionary<string, string> RemoteParameters { get; }

	Dictionary<string, string> LocalParameters { get; }

	void InitInapps(string[] keys);

	void BuyInapp(string key, bool isConsumable);

	/// <summary>
	/// StoreManager calls this right after BuyInapp to decide whether a real-money purchase
	/// succeeded.
	/// </summary>
	bool IsInappBought(string key);

	bool IsInappLock(string key);

	void ShowPopup(string title, string message, string[] buttons);

	bool IsSocialGamingSignedIn();

	bool CanShowRateThisApp();

	void ShowLeaderboard(string leaderboardId, LeaderboardTimeScope timeScope);

	void ReportScore(int score, string leaderboardId);
}
