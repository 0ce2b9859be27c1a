/*
 * Button command that runs the base press handling, then hides the end screen's button and result
 * objects.
 */
using UnityEngine;

public class CloseResult : ButtonCommand
{
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		EndScreen.Instance.Button.SetActive(false);
		EndScreen.Instance.result.SetActive(false);
	}
}
