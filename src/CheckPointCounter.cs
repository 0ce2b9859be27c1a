using System.Collections;
using UnityEngine;

/// <summary>
/// HUD counter of the parking countdown (3-2-1-GO). One per scene, reached through instance.
/// </summary>
public class CheckPointCounter : MonoBehaviour
{
	public static CheckPointCounter instance;

	public exSpriteFont font;

	private void Awake()
	{
		instance = this;

		if (font == null)
		{
			font = GetComponentInChildren<exSpriteFont>(true);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public string GetText()
	{
		return font.text;
	}

	public void SetText(string text)
	{
		StopCoroutine("HideMessage");
		font.text = text;
	}

	public bool GetFontActive()
	{
		return font.gameObject.activeSelf;
	}

	public void SetFontActive(bool active)
	{
		font.gameObject.SetActive(active);
	}

	public void SetColor(Color color)
	{
		font.topColor = color;
		font.botColor = color;
	}

	/// <summary>
	/// Shows text in color for the given number of seconds (real time), then clears and hides it.
	/// </summary>
	public void SetMessage(Color color, string text, int seconds)
	{
		SetText(text);
		SetColor(color);
		SetFontActive(true);
		StartCoroutine("HideMessage", (float)seconds);
	}

	private IEnumerator HideMessage(float seconds)
	{
		yield return new WaitForSecondsRealtime(seconds);
		font.text = string.Empty;
		SetFontActive(false);
	}
}
