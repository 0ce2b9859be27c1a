/*
 * Turns the hardware Escape and Menu keys into navigation: closing popups, going back through the
 * menu stack, pausing or resuming a level, ending a rewind or a continue prompt, and leaving the
 * end-game screen for the menu scene. Update polls both keys every frame and dispatches to
 * HandleBackButton or HandleMenuButton. Both methods test cases in a fixed priority order, and the
 * first match wins. HandleBackButton records a description of the branch it took in actionText.
 * The exit-game popup members hold a pause while a quit prompt is open, and quit the app when the
 * first button value is chosen.
 */
using System.Linq;
using ParkingGame;
using ParkingGame.Gameplay;
using UnityEngine;

public class BackButtonHandler : MonoBehaviour
{
	private readonly string closeGamePopupTitle = "Exit Game";

	private readonly string closeGamePopupText = "Do you want to exit the game?";

	private readonly string[] closeGamePopupButtons = new string[2] { "YES", "NO" };

	private readonly string pauseMenuName = "PauseMenu";

	private readonly string loadinMenuName = "Loading";

	private readonly string settingsMenuName = "Settings";

	/// <summary>
	/// The back key never closes popups with these names; it falls through to the later branches
	/// instead.
	/// </summary>
	private readonly string[] ignoredPopups = new string[3] { "DrivePopup", "UnlockPopup", "BackgroundMenu" };

	private bool closeGamePopupOpened;

	/// <summary>
	/// Back and Menu presses are ignored while this is set.
	/// </summary>
	private bool videoAdsIsRuning;

	private bool moreGamesClosing;

	private int qualitystartValue;

	private string actionText = string.Empty;

	private void Awake()
	{
		// Holds -1 when no quality value has been saved.
		qualitystartValue = PlayerPrefs.GetInt("QualitySelected", -1);
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			HandleBackButton();
		}
		if (Input.GetKeyUp(KeyCode.Menu))
		{
			HandleMenuButton();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// Writes preferences to storage whenever the app is paused.
			PlayerPrefs.Save();
		}
	}

	private void HandleBackButton()
	{
		if (videoAdsIsRuning)
		{
			actionText = "GO BACK is IGNORED - videoAdsIsRuning";
		}
		else if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding)
		{
			actionText = "End Rewind";
			CrashHandling.Instance.EndGame();
		}
		else if (GameManager.Instance != null && GameManager.Instance.GameState == GameState.CheckingContinue && MenuManager.Instance.CurrentPopupMenu != null)
		{
			actionText = "CheckingContinue -> END GAME ";
			MenuManager.Instance.CloseMenu(MenuManager.Instance.CurrentPopupMenu);
			CrashHandling.Instance.EndGame();
		}
		else if (MenuManager.Instance.CurrentPopupMenu != null && MenuManager.Instance.CurrentPopupMenu.name != pauseMenuName && MenuManager.Instance.CurrentPopupMenu.name != loadinMenuName && !ignoredPopups.Any((string x) => x == MenuManager.Instance.CurrentPopupMenu.name))
		{
			actionText = "CurrentPopupMenu != pauseMenuName " + MenuManager.Instance.CurrentPopupMenu.name;
			MenuManager.Instance.CloseMenu(MenuManager.Instance.CurrentPopupMenu);
		}
		else if (((MenuManager.Instance.WindowsInCycle > 0 && !UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName) && GameManager.Instance != null && GameManager.Instance.GameState != GameState.EndGameScreen) || MenuManager.Instance.WindowsInCycle > 1) && MenuManager.Instance.CurrentMenu.name != pauseMenuName)
		{
			actionText = "GO BACK";
			MenuManager.Instance.GoBack();
		}
		else
		{
			// The remaining cases apply only when a GameManager exists.
			if (!(GameManager.Instance != null))
			{
				return;
			}
			actionText = "GameManager!=null ";
			// These states are transitions in which back does nothing.
			if (GameManager.Instance.GameState == GameState.EndGameAnimation || GameManager.Instance.GameState == GameState.LoadingLevel || GameManager.Instance.GameState == GameState.None || GameManager.Instance.GameState == GameState.RestartingLevel)
			{
				actionText += "!!! Ignore Back Button";
				return;
			}
			// From the end screen or the story, back loads the menu scene behind the loading
			// screen.
			if (GameManager.Instance.GameState == GameState.EndGameScreen || GameManager.Instance.GameState == GameState.EndGameStory)
			{
				actionText += "!!! GameState.EndGameScreen";
				MenuManager.Instance.OpenMenu("Loading", false);
				UnitySceneManager.LoadUnityScene("menu");
				return;
			}
			MenuWindow pauseMenu = MenuManager.Instance.GetMenu(pauseMenuName);
			// Back toggles the pause menu: it closes it when open or opening and opens it when
			// closed or closing.
			if (pauseMenu != null && (pauseMenu.CurrentMenuState == MenuWindow.MenuState.Open || pauseMenu.CurrentMenuState == MenuWindow.MenuState.Opening))
			{
				actionText = actionText + "Close Pause Menu" + pauseMenuName;
				MenuManager.Instance.CloseMenu(pauseMenuName);
			}
			else if (pauseMenu != null && (pauseMenu.CurrentMenuState == MenuWindow.MenuState.Closed || pauseMenu.CurrentMenuState == MenuWindow.MenuState.Closing))
			{
				// Collects a snapshot of cycle count, game state, recorder state, crash handling
				// and current menus into actionText.
				actionText = actionText + " Cycle:" + MenuManager.Instance.WindowsInCycle + " GameState:" + ((GameManager.Instance == null) ? "NULL" : GameManager.Instance.GameState.ToString()) + " GameStateRecorder:" + ((GameStateRecorder.Instance == null) ? "NULL" : GameStateRecorder.Instance.State.ToString()) + " IsHandlingCrash: " + ((CrashHandling.Instance == null) ? "NULL" : (CrashHandling.Instance.IsHandlingCrash + " CurrentMenu.name:" + ((MenuManager.Instance.CurrentMenu == null) ? "NULL" : MenuManager.Instance.CurrentMenu.name) + " CurrentPopupMenu.name:" + ((MenuManager.Instance.CurrentPopupMenu == null) ? "NULL" : MenuManager.Instance.CurrentPopupMenu.name)));
				MenuManager.Instance.OpenMenu(pauseMenuName);
			}
		}
	}

	private void HandleMenuButton()
	{
		// The Menu key mirrors the back key's game-scene checks but only ever opens the pause
		// menu. In the menu scene it opens Settings.
		if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
		{
			if (videoAdsIsRuning)
			{
				return;
			}
			if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding)
			{
				CrashHandling.Instance.EndGame();
				return;
			}
			if (GameManager.Instance != null && GameManager.Instance.GameState == GameState.CheckingContinue && MenuManager.Instance.CurrentPopupMenu != null)
			{
				MenuManager.Instance.CloseMenu(MenuManager.Instance.CurrentPopupMenu);
				CrashHandling.Instance.EndGame();
				return;
			}
			if (GameManager.Instance.GameState == GameState.EndGameAnimation || GameManager.Instance.GameState == GameState.LoadingLevel || GameManager.Instance.GameState == GameState.None || GameManager.Instance.GameState == GameState.RestartingLevel)
			{
				return;
			}
			if (GameManager.Instance.GameState == GameState.EndGameScreen || GameManager.Instance.GameState == GameState.EndGameStory)
			{
				MenuManager.Instance.OpenMenu("Loading", false);
				UnitySceneManager.LoadUnityScene("menu");
				return;
			}
			// Opens pause only when it is fully closed, so a second press does not close it.
			if (MenuManager.Instance.GetMenu(pauseMenuName).CurrentMenuState == MenuWindow.MenuState.Closed)
			{
				MenuManager.Instance.OpenMenu(pauseMenuName, true);
			}
		}
		else if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName))
		{
			MenuManager.Instance.OpenMenu(settingsMenuName, true);
		}
	}

	private void OpenCloseGamePopup()
	{
		// Pauses the level only on the first call; later calls do nothing until a popup button
		// resets the flag.
		if (!closeGamePopupOpened)
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.PauseLevel(pauseValue: true);
			}
			closeGamePopupOpened = true;
		}
	}

	private void HandlePluginManagerPopupButtonClickEvent(string value)
	{
		PlayerPrefs.Save();
		// The first button value quits the app; any other answer resumes the level.
		if (value == closeGamePopupButtons[0])
		{
			Application.Quit();
			return;
		}
		closeGamePopupOpened = false;
		if (GameManager.Instance != null)
		{
			GameManager.Instance.PauseLevel(pauseValue: false);
		}
	}
}
