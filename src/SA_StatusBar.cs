/*
 * Writes one string to both a title and a shadow text mesh; the static text property searches the
 * scene for an instance on each call and does nothing when none exists.
 */
using UnityEngine;

public class SA_StatusBar : MonoBehaviour
{
	public TextMesh title;

	public TextMesh shadow;

	public static string text
	{
		get
		{
			SA_StatusBar statusBar = Object.FindObjectOfType<SA_StatusBar>();
			if (statusBar == null)
			{
				return string.Empty;
			}
			return statusBar.title.text;
		}
		set
		{
			SA_StatusBar statusBar = Object.FindObjectOfType<SA_StatusBar>();
			if (!(statusBar == null))
			{
				statusBar.SetText(value);
			}
		}
	}

	public void SetText(string text)
	{
		title.text = text;
		shadow.text = text;
	}
}
