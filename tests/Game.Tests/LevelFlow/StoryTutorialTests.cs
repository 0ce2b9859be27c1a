/*
 * Checks the story and tutorial flow around a level: the story dialog during loading and at the
 * end, a tutorial trigger that opens its window only once, and the hints box on the loading menu.
 * StoryScene and Popup build windows by adding components to inactive objects and filling their
 * fields before activation. StoryLevel combines these with the level assets and the game scene.
 * Dialog progress is followed by polling the text of the story window's lines font with
 * PlayerLoop.Until.
 */
using System.IO;
using ParkingGame.Gameplay;
using ParkingGame.Story;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelFlow
{
	public class StoryTutorialTests : LevelFlowTest
	{
		/// <summary>
		/// The story window built by StoryScene; tests read its linesFont text to see which dialog
		/// line is showing.
		/// </summary>
		StoryLineWindow window;

		/// <summary>
		/// Each object stays inactive until its fields are set, so its components' Awake and
		/// OnEnable run with the references in place.
		/// </summary>
		void StoryScene()
		{
			new GameObject("GUICamera", typeof(Camera), typeof(DragObserver)).GetComponent<Camera>().orthographic = true;
			GameObject windowObject = new GameObject("StoryLineWindow");
			windowObject.SetActive(false);
			window = windowObject.AddComponent<StoryLineWindow>();
			window.showAnimation = windowObject.AddComponent<GameObjectAnimation>();
			window.linesBoxAnimation = new GameObject("LinesBox", typeof(GameObjectAnimation)).GetComponent<GameObjectAnimation>();
			window.linesFont = new GameObject("Lines", typeof(exSpriteFont), typeof(exSpriteFontLayout)).GetComponent<exSpriteFontLayout>();
			window.linesFont.SpriteFont = window.linesFont.GetComponent<exSpriteFont>();
			windowObject.SetActive(true);
			GameObject story = new GameObject("StoryManager");
			story.SetActive(false);
			StoryManager manager = story.AddComponent<StoryManager>();
			manager.storyLineWindow = window;
			manager.minimumLineTime = 1f;
			story.SetActive(true);
		}

		/// <summary>
		/// Builds a popup window whose object name is what MenuManager opens and closes it by.
		/// Placement data and the collider are in place before the window's components start.
		/// </summary>
		static MenuWindow Popup(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<BoxCollider>();
			MenuWindow menu = go.AddComponent<MenuWindow>();
			menu.defaultPlacementData = new MenuWindow.WindowPlacementData();
			menu.windowType = MenuWindowType.PopupWindow;
			go.SetActive(true);
			return menu;
		}

		/// <summary>
		/// Registering the Story prefab gives the Template level a StoryLevelElement. The mission
		/// description popup and the StoryMissionDecription object exist before GameScene starts.
		/// The popup is returned so the first test can check that it opens.
		/// </summary>
		MenuWindow StoryLevel()
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			LevelAssets();
			Resources.Register("Prefabs/PerLevel/Story", Asset("Story", typeof(StoryLevelElement)));
			StoryScene();
			MenuWindow description = Popup("MissionDescription");
			new GameObject("MissionDescription", typeof(StoryMissionDecription));
			GameScene();
			return description;
		}

		[Fact]
		public void StoryPlaysTheStartDialogBeforeTheLevelStartsAndThenTheMissionDescription()
		{
			MenuWindow description = StoryLevel();

			// The "driver" line must show while the state is still LoadingLevel, and the "cones"
			// line follows before loading is finished.
			Assert.True(PlayerLoop.Until(() => window.linesFont.text.Contains("driver"), 600), window.linesFont.text);
			Assert.Equal(GameState.LoadingLevel, Game.GameState);
			Assert.True(PlayerLoop.Until(() => window.linesFont.text.Contains("cones"), 600), window.linesFont.text);

			LoadToWaitingForPlayer();
			// After loading, the mission description is open and the game is paused.
			Assert.Equal(MenuWindow.MenuState.Open, description.CurrentMenuState);
			Assert.True(Game.IsPaused);
		}

		[Fact]
		public void StoryPlaysTheEndDialogBeforeTheEndScreen()
		{
			StoryLevel();
			LoadToWaitingForPlayer();
			// The mission description leaves the game paused, so it is unpaused here before the
			// throttle input.
			Game.PauseLevel(false);
			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Frames(2);
			// The GameFinished count shows when the event fires: 0 while the "done" line is
			// showing and 1 once the end screen is reached.
			int finished = 0;
			Game.GameFinished += () => finished++;

			Game.PlayEndGameAnimation();

			Assert.True(PlayerLoop.Until(() => window.linesFont.text.Contains("done"), 600), window.linesFont.text + " " + Game.GameState + string.Join("\n", PlayerLoop.Exceptions));
			Assert.Equal(0, finished);
			Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.EndGameScreen, 600), Game.GameState.ToString());
			Assert.Equal(1, finished);
		}

		[Fact]
		public void TutorialTriggerOpensItsTutorialOnceAndPauses()
		{
			new GameObject("GUICamera", typeof(Camera), typeof(DragObserver)).GetComponent<Camera>().orthographic = true;
			MenuWindow tutorial = Popup("Tutorial_2");
			GameObject game = new GameObject("GameManager", typeof(GameManager));
			// With GameManager disabled, its Update doesn't run, and the test uses only its
			// Instance and pause state.
			game.GetComponent<GameManager>().enabled = false;
			GameObject triggerObject = new GameObject("Tutorial", typeof(BoxCollider));
			triggerObject.SetActive(false);
			// tutorialIndex 2 ties this trigger to the popup named Tutorial_2.
			triggerObject.AddComponent<TutorialTrigger>().tutorialIndex = 2;
			triggerObject.SetActive(true);
			GameObject car = new GameObject("Car", typeof(BoxCollider));
			// The car is on the Vehicle layer, and the trigger is entered with this car's
			// collider.
			car.layer = LayerMask.NameToLayer("Vehicle");
			PlayerLoop.Frames(2);

			triggerObject.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
			PlayerLoop.Frames(2);

			Assert.Equal(MenuWindow.MenuState.Open, tutorial.CurrentMenuState);
			Assert.True(GameManager.Instance.IsPaused);
			MenuManager.Instance.CloseMenu("Tutorial_2");
			GameManager.Instance.PauseLevel(false);
			PlayerLoop.Frames(2);
			// After the tutorial is closed and the game unpaused, a second entry must leave the
			// tutorial closed and the game running.
			triggerObject.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
			Assert.NotEqual(MenuWindow.MenuState.Open, tutorial.CurrentMenuState);
			Assert.False(GameManager.Instance.IsPaused);
		}

		[Fact]
		public void HintsBoxShowsAHintOfTheModeOnTheLoadingMenu()
		{
			// The hints are read from the mode's shipped hint file, so the test compares against
			// whatever that file holds.
			string[] hints = File.ReadAllLines(Path.Combine(Resources.RootPath, "Hints", "Template.txt"));
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			new GameObject("GUICamera", typeof(Camera), typeof(DragObserver)).GetComponent<Camera>().orthographic = true;
			Popup("Loading");
			GameObject box = new GameObject("HintsBox");
			box.SetActive(false);
			HintsBox hintsBox = box.AddComponent<HintsBox>();
			hintsBox.border = box.AddComponent<exSpriteBorder>();
			hintsBox.hintFont = new GameObject("Hint", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
			box.SetActive(true);
			PlayerLoop.Frames(2);

			MenuManager.Instance.OpenMenu("Loading");
			PlayerLoop.Frames(2);
			// The first time Loading opens, the box shows the file's first hint.
			Assert.Equal(hints[0], hintsBox.hintFont.text);

			MenuManager.Instance.CloseMenu("Loading");
			PlayerLoop.Frames(2);
			MenuManager.Instance.OpenMenu("Loading");
			PlayerLoop.Frames(2);
			// After a close and reopen, the shown hint is the one at GameSettings.CurrentHint.
			Assert.Equal(hints[GameSettings.Instance.CurrentHint], hintsBox.hintFont.text);
		}
	}
}
