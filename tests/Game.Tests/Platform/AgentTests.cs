/*
 * Checks the analytics, launch and variant agents. The constructor redirects console output into
 * log for the test's lifetime, so events written as "Activity event: ..." lines can be checked by
 * text. Dispose restores the console before the base cleanup. MenuScene loads the menu scene with
 * a GUI camera and menu windows. Other tests build a GameManager whose values are set by
 * reflection, or a variant experiment, and read the results back from PlayerPrefs.
 */
using System;
using System.IO;
using ParkingGame.Gameplay;
using PluginAgents;
using Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Platform
{
	public class AgentTests : PlatformTest
	{
		readonly StringWriter log = new StringWriter();
		/// <summary>
		/// The previous writer is kept so Dispose can put the console back.
		/// </summary>
		readonly TextWriter console = Console.Out;

		public AgentTests()
		{
			Console.SetOut(log);
		}

		public override void Dispose()
		{
			Console.SetOut(console);
			base.Dispose();
		}


		/// <summary>The menu scene with its GUI camera and a main menu open.</summary>
		static void MenuScene(params string[] otherMenus)
		{
			SceneManager.LoadScene(UnitySceneManager.MenuSceneName);
			// Scene loading completes on the next frame, so one frame runs before objects are
			// added to the new scene.
			PlayerLoop.Frame();
			GameObject cam = new GameObject("GUICamera", typeof(Camera), typeof(DragObserver));
			cam.GetComponent<Camera>().orthographic = true;
			// MainMenu is the default window, and the extra names become plain windows that tests
			// open by name.
			Window("MainMenu", isDefault: true);
			foreach (string menu in otherMenus) Window(menu);
			PlayerLoop.Frame();
		}

		[Fact]
		public void MenuAndSettingEventsBecomeActivityEvents()
		{
			MenuScene("Settings", "Shop");
			// The tracker is initialised before the mode is set and Settings is opened, and the
			// asserts expect both actions to be logged.
			StatsTrackingController.Instance.Init();

			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			MenuManager.Instance.OpenMenu("Settings");
			PlayerLoop.Seconds(1f);

			string events = log.ToString();
			// Setting the Template mode is expected to log both play-button events and to mark
			// FirstModeSelectLogged. Opening Settings logs MAIN_MENU_OPTIONS, and the Shop was
			// never opened, so no store event appears.
			Assert.Contains("Activity event: PLAY_BUTTON_TEMPLATE", events);
			Assert.Contains("Activity event: PLAY_BUTTON_FIRST_LAUNCH_TEMPLATE", events);
			Assert.Contains("Activity event: MAIN_MENU_OPTIONS", events);
			Assert.DoesNotContain("MAIN_MENU_STORE", events);
			Assert.Equal(1, PlayerPrefs.GetInt("FirstModeSelectLogged"));
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void DirectLaunchRunsOnceAndRunsAreCountedAfterEightHours()
		{
			MenuScene();
			// A LastActive nine hours back is past the eight-hour gap, so the first Init counts a
			// run and the second Init in the same session adds none.
			GameSettings.Instance.LastActive = DateTime.Now.AddHours(-9);
			CustomPluginAgent.Init();
			Assert.Equal(1, CustomPluginAgent.StartsCount);
			CustomPluginAgent.Init();
			Assert.Equal(1, CustomPluginAgent.StartsCount);

			Assert.False(CustomPluginAgent.WasDirectLaunchExecuted);
			// TryImmediateLaunch sets WasDirectLaunchExecuted and stores WasMenuSkipped as 1.
			CustomPluginAgent.TryImmediateLaunch();
			Assert.True(CustomPluginAgent.WasDirectLaunchExecuted);
			Assert.Equal(1, PlayerPrefs.GetInt("WasMenuSkipped"));
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(1, true)]
		[InlineData(2, false)]
		public void RatePopupOpensOnTheListedFinishedLevels(int levelIndex, bool shown)
		{
			StartConfigServer();
			// With the remote list "2;4", LevelIndex 1 expects the popup and the flag
			// WasRatePopupDisplayedTemplate2, while LevelIndex 2 expects neither.
			Files["c.xml"] = Config("SUCCESS_LEVELS_RATE_POPUP", "2;4");
			LocalConfig("xml_url", BaseUrl + "c.xml");
			Assert.True(StartPluginManager());
			SceneManager.LoadScene(UnitySceneManager.GameSceneName);
			PlayerLoop.Frame();
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			new GameObject("GUICamera", typeof(Camera), typeof(DragObserver)).GetComponent<Camera>().orthographic = true;
			MenuWindow end = Window("EndGameMenu");
			end.windowType = MenuWindowType.PopupWindow;
			MenuWindow rate = Window("RatePopup");
			rate.windowType = MenuWindowType.PopupWindow;
			GameObject gameObject = new GameObject("GameManager");
			gameObject.SetActive(false);
			GameManager game = gameObject.AddComponent<GameManager>();
			// The GameManager is disabled so that only the values set below are used, not its own
			// flow.
			game.enabled = false;
			gameObject.SetActive(true);
			// LevelIndex and GameResult are set through reflection to the finished level under
			// test.
			typeof(GameManager).GetProperty("LevelIndex").SetValue(game, levelIndex);
			typeof(GameManager).GetProperty("GameResult").SetValue(game, GameResult.Finished);
			CustomPluginAgent.Init();
			PlayerLoop.Frame();

			MenuManager.Instance.OpenMenu("EndGameMenu");
			PlayerLoop.Seconds(1f);

			Assert.Equal(shown, rate.CurrentMenuState == MenuWindow.MenuState.Open);
			Assert.Equal(shown ? 1 : 0, PlayerPrefs.GetInt("WasRatePopupDisplayedTemplate2"));
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(true, 2)]
		[InlineData(false, 1)]
		public void VariantIsPickedOnFirstRunAndKeptAfterwards(bool firstTime, int saved)
		{
			// A saved choice of 2 is stored first. On a first run the manager may pick any
			// variant, and on later runs it must keep 2.
			PlayerPrefs.SetInt("PlayButtonMenu", saved);
			GameObject[] variants = new GameObject[3];
			for (int i = 0; i < variants.Length; i++) variants[i] = new GameObject("Variant" + i);
			GameObject button = new GameObject("PlayButton");
			button.SetActive(false);
			button.AddComponent<BoxCollider>();
			button.AddComponent<ObserverCollider>();
			Variants experiment = button.AddComponent<Variants>();
			experiment.ButtonVariants = variants;
			button.SetActive(true);
			GameObject managerObject = new GameObject("Variants");
			managerObject.SetActive(false);
			VariantsManager manager = managerObject.AddComponent<VariantsManager>();
			manager.ExperimentsTable = new[] { experiment };
			manager.type = SceneType.Menu;
			manager.isFirstTime = firstTime;
			// The manager is configured while inactive, so its start-up code sees the experiments
			// table, the scene type and the first-run flag.
			managerObject.SetActive(true);
			PlayerLoop.Frame();

			int shown = Array.FindIndex(variants, v => v.activeSelf);
			// Exactly one variant is shown, and its index is saved in PlayButtonMenu.
			Assert.Equal(1, Array.FindAll(variants, v => v.activeSelf).Length);
			Assert.Equal(shown, PlayerPrefs.GetInt("PlayButtonMenu"));
			if (!firstTime) Assert.Equal(saved, shown);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
