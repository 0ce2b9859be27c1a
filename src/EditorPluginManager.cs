/*
 * Editor implementation of the platform plugin manager. Many platform services only log a warning
 * and return empty or default values. In-app purchases are simulated by a PlayerPrefs flag stored
 * under a hash of the product key. ShowPopup and ShowPrompt only store a title, message and
 * buttons or fields; OnGUI reads that state on every GUI pass, draws a centred dialog and clears
 * the active flag when a button is pressed. Initialize loads parameters from a plist text resource
 * before running the base initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditorPluginManager : PlatformPluginManager
{
	private bool promptActive = false;
	private bool alertActive = false;
	private string title;
	private string message;
	private string[] buttons = null;
	private string[] placeholders = null;
	
	public override bool IsSocialGamingSignedIn()
	{
		// Always reports signed in, so social paths can be exercised in the editor without a real
		// account.
		return true;
	}
	
	public override void Initialize()
	{
		// InitParams runs first, so localParameters already holds the plist values when
		// base.Initialize is called.
		InitParams();
		base.Initialize();
		IsInitialized();
	}

	public override void UnlockAllAds()
	{
		base.UnlockAllAds();
	}
	
	public override void ShowLeaderboard(string leaderboardId, LeaderboardTimeScope timeScope)
	{
		Debug.LogWarning("NOT IMPLEMENTED FOR EDITOR");
	}

	public override void ReportScore(int score, string leaderboardId)
	{
		Debug.LogWarning("NOT IMPLEMENTED FOR EDITOR");
	}


	public override string GetGameCenterPlayerName()
	{
		Debug.LogWarning("GetGameCenterPlayerName NOT IMPLEMENTED FOR ANDROID");
		return string.Empty;
	}

	public override void InitInapps(string[] keys)
	{
		// The keys are ignored; the coroutine only waits about half a second and does nothing
		// after the wait.
		StartCoroutine(WaitBeforeInitInapps());
	}

	private IEnumerator WaitBeforeInitInapps()
	{
		float startTime = Time.realtimeSinceStartup;
		// Measured in real time, so Time.timeScale does not affect the wait; each loop yields
		// until the end of the frame.
		while(Time.realtimeSinceStartup - startTime < 0.5f)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	public override void BuyInapp(string key)
	{
		// Buying sets the PlayerPrefs entry keyed by the hash of the product key to 1.
		// IsInappBought reads the same key, so a purchase persists between editor sessions.
		PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 1);
	}
	
	public override bool IsInappBought(string key)
	{
		// Keys that were never set default to 0, so a product that was never bought reports false.
		return PlayerPrefs.GetInt(FastHash.GenerateFastUniqueHash(key), 0) > 0;
	}

	public override void DisplayAppInStore(string appId)
	{
	}

	public override void DisplayAppInStore(string appId, string campaignId, string affiliateId)
	{

	}
	
	public override void ShowPopup(string title, string message, string[] buttons)
	{
		// Only stores the dialog contents. OnGUI draws it on later GUI passes until one of its
		// buttons clears alertActive.
		alertActive = true;
		this.title = title;
		this.message = message;
		this.buttons = buttons;
	}
	
	public override void ShowPrompt(string title, string message, string[] placeHolders, bool autocomplete)
	{
		// Shares title and message with ShowPopup, so whichever call came last supplies the
		// displayed text; autocomplete is ignored.
		promptActive = true;
		this.title = title;
		this.message = message;
		this.placeholders = placeHolders;
	}

	public override void ShowUpdatePopup()
	{
	}
	
	public override bool ShowMailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Debug.LogWarning("ShowMailComposer IS NOT IMPLEMENTED FOR EDITOR");
		return false;
	}
	
	public override bool ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML)
	{
		Debug.LogWarning("ShowMailComposerWithAttachment IS NOT IMPLEMENTED FOR EDITOR");
		return false;
	}

	public override string GetInappPrice(string key, bool getFormattedPrice, out string priceSymbol)
	{
		priceSymbol = string.Empty;
		Debug.LogWarning("GetInappPrice IS NOT IMPLEMENTED FOR EDITOR");
		// Every product is priced as "0" with an empty currency symbol.
		return "0";
	}

	public override string GetAppLink()
	{
		Debug.LogWarning("GetAppLink IS NOT IMPLEMENTED FOR EDITOR");
		return string.Empty;
	}

	public override void BlockBackFromBackground()
	{
		Debug.Log("BlockBackFromBackground IS NOT IMPLEMENTED FOR EDITOR");
	}
	
	void InitParams()
	{
		TextAsset iosConfigFile = null;
		string configFileString = "PluginManager/Editor/editorConfig";
		// Resources.Load returns null when there is no asset at this path under a Resources
		// folder, which leads to the warning branch.
		iosConfigFile = (TextAsset) Resources.Load(configFileString);
		if (iosConfigFile == null)
		{
			Debug.LogWarning("WARNING!!! editorConfig not found! Place it under: "+configFileString);
		}
		else
		{
			Dictionary<string, string> dict = PlistSimpleReader.LoadPlist(iosConfigFile.text);
			localParameters = dict;
			// Adds a TEST_INAPP entry only when the plist does not define one, so a configured
			// value is kept.
			if (!localParameters.ContainsKey("TEST_INAPP")) localParameters.Add("TEST_INAPP", "RAZ_DWA_TRZY_JESTEM_INAPPEM_JAK TY");
		}
	}
	
	
	void OnGUI()
	{
		// Any exception raised while drawing is swallowed, ending that GUI pass without drawing
		// the rest of the dialog.
		try
		{
			if (promptActive || alertActive)
			{
				// The box covers the middle half of the screen, with the title in its header and
				// the message label below it.
				GUI.Box(new Rect(Screen.width*0.25f, Screen.height*0.25f, Screen.width*0.5f, Screen.height*0.5f), title);
				GUI.Label(new Rect(Screen.width*0.3f, Screen.height*0.35f, Screen.width*0.4f, Screen.height*0.1f), message);
				
				
				// When both flags are set, only the alert is drawn; the prompt appears after the
				// alert is dismissed.
				if (alertActive)   //alert only
				{
					// The buttons split 40% of the screen width starting at 30%; e.g. with 2
					// buttons each is 0.2 wide, placed at 0.3 and 0.5 of the width.
					float displacement = 0.4f/buttons.Length;
					for (int i = 0; i < buttons.Length ; i++)
					{
						if (GUI.Button(new Rect(Screen.width*(0.3f+i*displacement), Screen.height*0.5f, Screen.width*displacement, Screen.height*0.1f), buttons[i]))
						{
							// Any button closes the alert; which button was pressed is not
							// recorded.
							alertActive = false;
						}
					}
				}
				else if (promptActive)
				{
					float displacement = 0.4f/placeholders.Length;
					for(int i = 0; i != placeholders.Length ; i++)
					{
						// TextField returns the edited text. Writing it back into placeholders
						// keeps typing between GUI passes, and this edits the array that was
						// passed to ShowPrompt.
						placeholders[i] = GUI.TextField(new Rect(Screen.width*(0.3f+i*displacement), Screen.height*0.5f, Screen.width*displacement, Screen.height*0.1f), placeholders[i]);
					}
					if (GUI.Button(new Rect(Screen.width*0.3f, Screen.height*0.6f, Screen.width*0.18f, Screen.height*0.1f), "OK"))
					{
						promptActive = false;
						if (placeholders.Length == 1)
						{
						} 
						else if (placeholders.Length == 2)
						{
						} 
					}
					if (GUI.Button(new Rect(Screen.width*0.52f, Screen.height*0.6f, Screen.width*0.18f, Screen.height*0.1f), "CANCEL"))
					{
						promptActive = false;
					}
				} 
			}
		}
		catch (Exception)
		{
		}
	}
}
