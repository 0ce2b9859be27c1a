/*
 * On button press, closes the named menu if it exists, is not animating and is not already closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloseMenuCommand : ButtonCommand
{
	public string menuName;
	
    private MenuWindow menu;
	
    /// <summary>
    /// Looks up the menu on first use and caches it; a null result is looked up again on later
    /// access.
    /// </summary>
    private MenuWindow Menu
	{
		get
		{
			if(menu == null)
			{
				menu = MenuManager.Instance.GetMenu(menuName);
			}			
			return menu;
		}
	}
	
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		
		if(Menu != null && Menu.IsAnimating == false && Menu.CurrentMenuState != MenuWindow.MenuState.Closed)
		{
			MenuManager.Instance.CloseMenu(menuName);
		}
	}
}
