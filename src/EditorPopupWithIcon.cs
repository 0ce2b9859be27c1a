/*
 * Shows an in-game popup with a title, message, optional icon and a row of buttons, drawn through
 * immediate-mode GUI. Initialize starts a coroutine that looks up each app id one at a time and
 * stores the artwork URL pulled from each response in iconsUrl. ShowPopup stores the text and
 * buttons, starts loading the icon texture when a URL is known, and turns the popup on; OnGUI then
 * draws it on every GUI pass until a button is pressed. Initialize must run before ShowPopup,
 * because iconsUrl is created there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditorPopupWithIcon : MonoBehaviour
{
	private Dictionary<string, string> iconsUrl;

	/// <summary>
	/// Count of lookups still running: DownloadAllIcons raises it before each request and
	/// TryGetIcon lowers it when that request ends.
	/// </summary>
	private int iconSemafor;

	private Texture tex;

	private bool popupActive;

	private string title;

	private string message;

	private string[] buttons;

	private void OnClickButton(string button)
	{
	}

	public bool IsAppInstalled(string appId)
	{
		return true;
	}

	public void Initialize(Transform parent, string[] apps)
	{
		if (parent != null)
		{
			base.transform.parent = parent;
		}
		iconsUrl = new Dictionary<string, string>();
		StartCoroutine(DownloadAllIcons(apps));
	}

	public void ShowPopup(string appId, string title, string message, string[] buttons)
	{
		this.title = title;
		this.message = message;
		this.buttons = buttons;
		// Apps whose lookup failed or had no artwork key map to null, so both checks are needed;
		// the texture loads later, so the first frames draw without an icon.
		if (iconsUrl.ContainsKey(appId) && iconsUrl[appId] != null)
		{
			StartCoroutine(TryGetIconTex(iconsUrl[appId]));
		}
		popupActive = true;
	}

	private IEnumerator DownloadAllIcons(string[] apps)
	{
		iconSemafor = 0;
		for (int i = 0; i != apps.Length; i++)
		{
			iconSemafor++;
			StartCoroutine(TryGetIcon(apps[i]));
			// Waits for the current request before starting the next, so lookups run one after
			// another; WaitForSeconds uses scaled time and would not advance while timeScale is
			// zero, so end-of-frame waits are used then.
			while (iconSemafor > 0)
			{
				if (Time.timeScale <= 0f)
				{
					yield return new WaitForEndOfFrame();
				}
				else
				{
					yield return new WaitForSeconds(1f);
				}
			}
		}
	}

	private IEnumerator TryGetIcon(string appId)
	{
		WWW www = new WWW("http://ax.itunes.apple.com/WebObjects/MZStoreServices.woa/wa/wsLookup?id=" + appId);
		yield return www;
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			// An id that appears twice in apps is stored only once after a successful lookup.
			if (!iconsUrl.ContainsKey(appId))
			{
				iconsUrl.Add(appId, GetUrlFromAppInfo(www.text));
			}
		}
		else
		{
			iconsUrl.Add(appId, null);
			Debug.LogWarning("WARNING problem with connections to get itunes info about app " + appId);
		}
		iconSemafor--;
	}

	/// <summary>
	/// For text containing artworkUrl60":"abc", start moves past the key and end finds the next
	/// quote, so abc is returned; text without the key gives null.
	/// </summary>
	private string GetUrlFromAppInfo(string appInfo)
	{
		string artworkKey = "artworkUrl60\":\"";
		int start = appInfo.IndexOf(artworkKey);
		if (start == -1)
		{
			return null;
		}
		start += artworkKey.Length;
		int end = appInfo.IndexOf('"', start);
		return appInfo.Substring(start, end - start);
	}

	private IEnumerator TryGetIconTex(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			tex = www.texture;
		}
	}

	private void OnGUI()
	{
		if (!popupActive)
		{
			return;
		}
		GUI.Box(new Rect(Screen.width * 0.25f, Screen.height * 0.05f, Screen.width * 0.5f, Screen.height * 0.75f), title);
		GUI.Label(new Rect(Screen.width * 0.3f, Screen.height * 0.35f, Screen.width * 0.4f, Screen.height * 0.1f), message);
		if (tex != null)
		{
			GUI.DrawTexture(new Rect(Screen.width * 0.3f, Screen.height * 0.06f, Screen.width * 0.4f, Screen.height * 0.18f), tex);
		}
		// The buttons share 40% of the screen width, starting at 30%: with two buttons each is 0.2
		// wide, placed at 0.3 and 0.5.
		float buttonWidth = 0.4f / buttons.Length;
		for (int i = 0; i != buttons.Length; i++)
		{
			if (GUI.Button(new Rect(Screen.width * (0.3f + i * buttonWidth), Screen.height * 0.5f, Screen.width * buttonWidth, Screen.height * 0.1f), buttons[i]))
			{
				// Any button hides the popup and drops the icon, so the next ShowPopup does not
				// show the previous one.
				popupActive = false;
				tex = null;
				OnClickButton(buttons[i]);
			}
		}
	}
}
