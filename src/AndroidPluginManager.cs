/*
 * Android implementation of the platform plugin hooks. Initialize loads local parameters from the
 * config plist, makes sure an AN_Billing component exists, then calls base.Initialize and
 * IsInitialized. In-app calls go to that billing component. Store links and mail open market and
 * mailto URLs through Application.OpenURL. Social, popup and prompt calls only log or return fixed
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The plugin manager on Android, over the Android-native plugin. Local parameters come from the
/// "PluginManager/Android/androidConfig" plist; its "xml_url" entry is the remote config address.
/// </summary>
public class AndroidPluginManager : PlatformPluginManager
{
	private AN_Billing billing;

	public override void Initialize()
	{
		// Parameters are loaded before base.Initialize is called, so localParameters and xmlUrl
		// are already set when it runs.
		InitParams();
		// Reuses an AN_Billing already on this object and adds one only when none is present.
		billing = gameObject.GetComponent<AN_Billing>();
		if (billing == null)
		{
			billing = gameObject.AddComponent<AN_Billing>();
		}
		base.Initialize();
		IsInitialized();
	}

	public override bool IsSocialGamingSignedIn()
	{
		return false;
	}

	public override void ShowLeaderboard(string leaderboardId, LeaderboardTimeScope timeScope)
	{
		Debug.Log("ShowLeaderboard " + leaderboardId + ": not signed in to Play Games");
	}

	public override void ReportScore(int score, string leaderboardId)
	{
		Debug.Log("ReportScore " + score + " to " + leaderboardId + ": not signed in to Play Games");
	}

	public override string GetGameCenterPlayerName()
	{
		return string.Empty;
	}

	public override void InitInapps(string[] keys)
	{
		// Initialize must run first, because billing stays null until then.
		billing.LoadStore(keys);
	}

	public override void BuyInapp(string key)
	{
		if (!billing.Purchase(key))
		{
			Debug.Log("BuyInapp " + key + ": purchase not completed");
		}
	}

	public override bool IsInappBought(string key)
	{
		// Returns false without touching billing when Initialize has not set it yet.
		return billing != null && billing.IsPaid(key);
	}

	public override void DisplayAppInStore(string appId)
	{
		Application.OpenURL("market://details?id=" + appId);
	}

	public override void DisplayAppInStore(string appId, string campaignId, string affiliateId)
	{
		// The referrer is percent-encoded by hand (%3D is '=' and %26 is '&'). With campaign c and
		// source s it decodes to utm_campaign=c&utm_source=s.
		Application.OpenURL("market://details?id=" + appId + "&referrer=utm_campaign%3D" + campaignId + "%26utm_source%3D" + affiliateId);
	}

	public override void ShowPopup(string title, string message, string[] buttons)
	{
		Debug.Log("Popup: " + title + " - " + message + (buttons != null ? " [" + string.Join("|", buttons) + "]" : string.Empty));
	}

	public override void ShowPrompt(string title, string message, string[] placeHolders, bool autocomplete)
	{
		Debug.Log("Prompt: " + title + " - " + message);
	}

	public override void ShowUpdatePopup()
	{
		// Uses the base class's updateString as the message with a single OK button; ShowPopup
		// here only logs it.
		ShowPopup("Update", updateString, new string[] { "OK" });
	}

	public override bool ShowMailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		// A null subject or body becomes an empty string before escaping. Returns true as soon as
		// the URL is handed off.
		Application.OpenURL("mailto:" + toAddress + "?subject=" + System.Uri.EscapeDataString(subject ?? string.Empty) + "&body=" + System.Uri.EscapeDataString(text ?? string.Empty));
		return true;
	}

	public override bool ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML)
	{
		return false;
	}

	public override string GetInappPrice(string key, bool getFormattedPrice, out string priceSymbol)
	{
		priceSymbol = string.Empty;
		return string.Empty;
	}

	public override string GetAppLink()
	{
		return "https://play.google.com/store/apps/details?id=" + Application.identifier;
	}

	public override void BlockBackFromBackground()
	{
	}

	void InitParams()
	{
		// Reset first, so a missing config leaves an empty dictionary rather than an earlier one.
		localParameters = new Dictionary<string, string>();
		TextAsset configFile = Resources.Load("PluginManager/Android/androidConfig") as TextAsset;
		if (configFile == null)
		{
			Debug.LogWarning("androidConfig not found under PluginManager/Android/androidConfig");
			return;
		}
		// A null result from the reader keeps the empty dictionary.
		Dictionary<string, string> dict = PlistSimpleReader.LoadPlist(configFile.text);
		if (dict != null)
		{
			localParameters = dict;
		}
		string url;
		// xmlUrl is replaced only by a non-empty entry, trimmed of surrounding whitespace.
		// Otherwise it keeps its earlier value.
		if (localParameters.TryGetValue("xml_url", out url) && !string.IsNullOrEmpty(url))
		{
			xmlUrl = url.Trim();
		}
	}
}
