/*
 * Button command whose press does only what ButtonCommand's base handling does.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class RodoCommandButton : ButtonCommand
{
	protected override void HandlePressed(Button button)
	{

		base.HandlePressed(button);

	}

	void ShowRodoPanel()
	{
	}
}
