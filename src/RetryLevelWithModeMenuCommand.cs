/*
 * Restarts the current level when pressed, and watches the MenuManager's open and close events for
 * the menu named by menuName. Once that menu has opened, every later close resets the level
 * settings to their loaded values and lowers the remote retry counter by one. Awake subscribes
 * both handlers and OnDestroy removes them.
 */
using Settings;
using UnityEngine;
using ParkingGame.Gameplay;

public class RetryLevelWithModeMenuCommand : ButtonCommand
{
    private string menuName = "GameMode";

    public GameMode[] noModeMenu;
	
	private bool wasOpened;

	protected override void Awake()
	{
		base.Awake();
		MenuManager.Instance.MenuOpened += HandleMenuManagerInstanceMenuOpened;
		MenuManager.Instance.MenuClosed += HandleMenuManagerInstanceMenuClosed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MenuManager.Instance.MenuOpened -= HandleMenuManagerInstanceMenuOpened;
		MenuManager.Instance.MenuClosed -= HandleMenuManagerInstanceMenuClosed;
	}

	void HandleMenuManagerInstanceMenuOpened(MenuWindow menu)
	{
		if (menu.name == menuName)
		{
			wasOpened = true;
		}
	}

	void HandleMenuManagerInstanceMenuClosed(MenuWindow menu)
	{
		if (menu.name == menuName && wasOpened)
		{
			GameSettings.Instance.ResetLevelSettingsToLoaded();
			// The counter is read, decremented and written back with no floor, so a stored 3
			// becomes 2 and a stored 0 becomes -1.
			int count = PluginAgents.RemotePrefsAgent.GetInt(PrefNamesInt.RetryCountSinceModePopup.ToString());
			count--;
			PluginAgents.RemotePrefsAgent.SetInt(PrefNamesInt.RetryCountSinceModePopup.ToString(), count);
		}
	}
	
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);

		Restart();
	}

    private void Restart()
    {
        MenuManager.Instance.GoBack();
        MenuManager.Instance.CloseMenu("BackgroundMenu");
		MenuManager.Instance.OpenMenu("Loading");

		GameManager.Instance.RestartLevel();
    }
}
