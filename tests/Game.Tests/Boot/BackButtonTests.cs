/*
 * Drives the escape key through the game's BackButtonHandler and checks what each press does to
 * menus built with LevelFlowTest's helpers. The first test stacks MainMenu, Options and a popup in
 * the menu scene, and checks that back closes the popup first and then returns from Options to
 * MainMenu. It then loads the city game scene in Template mode, brings the run to Playing and
 * checks that back opens and then closes the PauseMenu popup. The second test adds
 * ApplicationInitialization as after the boot, and checks that back from Options returns to
 * MainMenu without requesting a quit.
 */
using Game.Tests.LevelFlow;
using ParkingGame.Gameplay;
using Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Boot
{
	public class BackButtonTests : LevelFlowTest
	{

		/// <summary>
		/// One back press. The key is held for exactly one frame so the handler sees a single
		/// press, and the following second lets the menu change settle before the caller asserts.
		/// </summary>
		static void Back()
		{
			Input.PressKey(KeyCode.Escape);
			PlayerLoop.Frame();
			Input.ReleaseKey(KeyCode.Escape);
			PlayerLoop.Seconds(1f);
		}

		[Fact]
		public void BackClosesThePopupThenGoesBackAndInGameTogglesThePauseMenu()
		{
			SceneManager.LoadScene(UnitySceneManager.MenuSceneName);
			PlayerLoop.Frame();
			new GameObject("GUICamera", typeof(Camera), typeof(DragObserver)).GetComponent<Camera>().orthographic = true;
			MenuWindow main = Window("MainMenu", MenuWindowType.NormalWindow, true);
			MenuWindow options = Window("Options", MenuWindowType.NormalWindow, false);
			MenuWindow popup = Window("RatePopup", MenuWindowType.PopupWindow, false);
			new GameObject("BackButtonHandler", typeof(BackButtonHandler));
			PlayerLoop.Frame();
			// Opening Options and then the popup leaves Options as the current menu with RatePopup
			// over it. The two presses below undo that stack one step at a time.
			MenuManager.Instance.OpenMenu("Options");
			PlayerLoop.Seconds(1f);
			MenuManager.Instance.OpenMenu("RatePopup");
			PlayerLoop.Seconds(1f);

			Back();
			Assert.Null(MenuManager.Instance.CurrentPopupMenu);
			Assert.Equal(MenuWindow.MenuState.Closed, popup.CurrentMenuState);
			Assert.Same(options, MenuManager.Instance.CurrentMenu);

			Back();
			Assert.Same(main, MenuManager.Instance.CurrentMenu);
			Assert.Equal(MenuWindow.MenuState.Closed, options.CurrentMenuState);

			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			LevelAssets();
			SceneManager.LoadScene("game_city");
			PlayerLoop.Frame();
			new GameObject("GUICamera", typeof(Camera), typeof(DragObserver)).GetComponent<Camera>().orthographic = true;
			MenuWindow pause = Window("PauseMenu", MenuWindowType.PopupWindow, false);
			new GameObject("BackButtonHandler", typeof(BackButtonHandler));
			GameScene();
			LoadToWaitingForPlayer();
			// Full throttle for two frames takes the run from waiting for the player to Playing.
			// The pause toggling below is checked in that state.
			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Frames(2);
			Assert.Equal(GameState.Playing, Game.GameState);

			Back();
			Assert.Equal(MenuWindow.MenuState.Open, pause.CurrentMenuState);
			Back();
			Assert.Equal(MenuWindow.MenuState.Closed, pause.CurrentMenuState);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void BackInTheMenuAfterTheBootGoesBackAndQuitsNothing()
		{
			SceneManager.LoadScene(UnitySceneManager.MenuSceneName);
			PlayerLoop.Frame();
			// ApplicationInitialization is present as it is after the boot. The QuitRequested
			// check below shows that backing out of Options only goes back and does not ask to
			// quit.
			new GameObject("ApplicationInitializer", typeof(ApplicationInitialization));
			MakeGuiCamera();
			MenuWindow main = Window("MainMenu", MenuWindowType.NormalWindow, true);
			Window("Options");
			new GameObject("BackButtonHandler", typeof(BackButtonHandler));
			PlayerLoop.Frame();
			MenuManager.Instance.OpenMenu("Options");
			PlayerLoop.Seconds(1f);

			Back();
			Assert.Same(main, MenuManager.Instance.CurrentMenu);
			Assert.False(Application.QuitRequested);
		}
	}
}
