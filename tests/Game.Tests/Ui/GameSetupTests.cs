/*
 * Tests for menu-side setup controls. Command buttons write difficulty, vehicle and game mode into
 * the shared level settings. Elements show or hide according to those settings, the open menu or
 * the loaded scene. The play button sets the mode and starts a game, and a label shows the level
 * number. Handlers on the settings object, which is reached through a static instance, are removed
 * in finally blocks so that a later test's changes do not reach a finished test's list.
 */
using System.Collections.Generic;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class GameSetupTests : UiTest
	{
		/// <summary>
		/// Builds a 2-by-1 tappable button at x carrying a Button and the given command type; the
		/// caller configures the command and activates it.
		/// </summary>
		GameObject CommandButton<T>(string name, float x) where T : ButtonCommand
		{
			GameObject go = Touchable(name, new Vector3(x, 0f, 0f), new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(Button), typeof(T));
			return go;
		}

		[Fact]
		public void SetupButtonsChangeTheLevelSettingsAndShowElementsFollow()
		{
			GuiCamera();
			LevelSettings level = GameSettings.Instance.levelSettings;
			// The starting values make each tap a real change, Normal to Kids and Car0 to Truck.
			// The changed events are expected in tap order.
			level.GameDifficulty = GameDifficulty.Normal;
			level.VehicleType = VehicleType.Car0;
			GameObject kids = CommandButton<SetGameDifficultyCommand>("Kids", -4f);
			kids.GetComponent<SetGameDifficultyCommand>().gameDifficulty = GameDifficulty.Kids;
			GameObject truck = CommandButton<SetVehicleTypeCommand>("Truck", 0f);
			truck.GetComponent<SetVehicleTypeCommand>().vehicleType = VehicleType.Truck;
			GameObject mode = CommandButton<SetGameModeCommand>("Mode", 4f);
			mode.GetComponent<SetGameModeCommand>().gameMode = GameMode.Template;
			GameObject kidsOnly = Inactive("KidsBadge", typeof(ShowElementWithDifficulty));
			// The badge is shown only under Kids difficulty and the info only for Truck, so both
			// start hidden and turn on after the taps.
			kidsOnly.GetComponent<ShowElementWithDifficulty>().difficultiesActive = new[] { GameDifficulty.Kids };
			kidsOnly.GetComponent<ShowElementWithDifficulty>().stateWithDifficulty = true;
			GameObject truckOnly = Inactive("TruckInfo", typeof(ShowElementWithVehicle));
			truckOnly.GetComponent<ShowElementWithVehicle>().gameModeActive = VehicleType.Truck;
			GameObject title = Inactive("ModeTitle", typeof(exSpriteFont), typeof(Label), typeof(SetGameModeName));
			// Maps the Template mode to the display text PARKING, which the label is expected to
			// show after the first frame.
			title.GetComponent<SetGameModeName>().displayNames = new[] { new SetGameModeName.GameModeDisplay { gameMode = GameMode.Template, displayName = "PARKING" } };
			foreach (GameObject go in new[] { kids, truck, mode, kidsOnly, truckOnly, title }) go.SetActive(true);
			List<string> changes = new List<string>();
			System.Action<GameDifficulty> onDifficulty = d => changes.Add(d.ToString());
			System.Action<VehicleType> onVehicle = v => changes.Add(v.ToString());
			System.Action<GameMode> onMode = m => changes.Add(m.ToString());
			level.GameDifficultyChanged += onDifficulty;
			level.VehicleTypeChanged += onVehicle;
			level.GameModeChanged += onMode;
			try
			{
				PlayerLoop.Frame();
				Assert.False(kidsOnly.activeSelf);
				Assert.False(truckOnly.activeSelf);
				Assert.Equal("PARKING", title.GetComponent<Label>().Text);

				Tap(kids.transform.position);
				Tap(truck.transform.position);
				Tap(mode.transform.position);

				Assert.Equal(new[] { "Kids", "Truck", "Template" }, changes);
				Assert.Equal(GameDifficulty.Kids, level.GameDifficulty);
				Assert.True(kidsOnly.activeSelf);
				Assert.True(truckOnly.activeSelf);
			}
			finally
			{
				level.GameDifficultyChanged -= onDifficulty;
				level.VehicleTypeChanged -= onVehicle;
				level.GameModeChanged -= onMode;
			}
		}

		[Fact]
		public void ShowElementOnMenuFollowsTheNamedMenusAndShowElementOnSceneTheLoadedScene()
		{
			GuiCamera();
			// The back button is set to show only while Options is open. MainMenu is the default
			// window, so the button starts hidden.
			GameObject back = Inactive("BackButton", typeof(ShowElementOnMenu));
			back.GetComponent<ShowElementOnMenu>().menuNames = new[] { "Options" };
			back.SetActive(true);
			foreach (string name in new[] { "MainMenu", "Options" })
			{
				GameObject window = Inactive(name, typeof(BoxCollider));
				MenuWindow menu = window.AddComponent<MenuWindow>();
				menu.defaultPlacementData = new MenuWindow.WindowPlacementData();
				menu.isDefault = name == "MainMenu";
				window.SetActive(true);
			}
			GameObject garageOnly = Inactive("GarageLight", typeof(ShowElementOnScene));
			garageOnly.GetComponent<ShowElementOnScene>().sceneName = "garage";
			garageOnly.GetComponent<ShowElementOnScene>().stateOnScene = true;
			// Kept across scene loads so it still exists when the garage scene loads. It is hidden
			// until then.
			UnityEngine.Object.DontDestroyOnLoad(garageOnly);
			garageOnly.SetActive(true);
			PlayerLoop.Frame();
			Assert.False(back.activeSelf);
			Assert.False(garageOnly.activeSelf);

			MenuManager.Instance.OpenMenu("Options");
			Assert.True(back.activeSelf);
			// Going back to MainMenu hides the button again.
			MenuManager.Instance.GoBack();
			Assert.False(back.activeSelf);

			UnitySceneManager.LoadUnityScene("garage");
			// Until returns false if loading has not ended within its limit of 10, which fails the
			// test.
			Assert.True(PlayerLoop.Until(() => !UnitySceneManager.IsLoading, 10));
			Assert.True(garageOnly.activeSelf);
		}

		[Fact]
		public void SetGameModeAndTryStartGameSetsTheModeAndTriesTheDirectLaunchOnce()
		{
			GuiCamera();
			GameObject go = CommandButton<SetGameModeAndTryStartGameCommand>("Play", 0f);
			go.SetActive(true);
			int changes = 0;
			System.Action<GameMode> onMode = m => changes++;
			GameSettings.Instance.levelSettings.GameModeChanged += onMode;
			try
			{
				// A vehicle list holding one Car0 entry with an empty wheel array is built before
				// the tap, and Car0 is then expected as the vehicle type.
				GameObject garage = new GameObject("Vehicles");
				Inactive("Car0", typeof(global::Garage.GarageVehicle)).transform.parent = garage.transform;
				garage.GetComponentInChildren<global::Garage.GarageVehicle>(true).wheels = new Transform[0];
				garage.AddComponent<global::Garage.GarageVehiclesList>();
				PlayerLoop.Frame();
				Tap(Vector3.zero);
			}
			finally
			{
				GameSettings.Instance.levelSettings.GameModeChanged -= onMode;
			}

			// Exactly one mode change and the direct-launch flag are checked right after the tap.
			// After three more frames, level01, Car0 and the game scene are expected, with no
			// exceptions logged.
			Assert.Equal(1, changes);
			Assert.True(PluginAgents.CustomPluginAgent.WasDirectLaunchExecuted);
			PlayerLoop.Frames(3);
			Assert.Equal("level01", GameSettings.Instance.levelSettings.LevelName);
			Assert.Equal(VehicleType.Car0, GameSettings.Instance.levelSettings.VehicleType);
			Assert.True(UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName));
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// A level name with the level prefix shows only its number, so level12 shows 12. A name
		/// without it, such as bonus, is shown unchanged.
		/// </summary>
		[Theory]
		[InlineData("level12", "12")]
		[InlineData("bonus", "bonus")]
		public void SetLevelNameShowsTheLevelNumberOnceTheVehicleIsLoaded(string levelName, string shown)
		{
			// The car is kept inactive while its components are added, then activated, with a
			// parent object carrying a LevelElement.
			GameObject car = new GameObject("Car");
			car.SetActive(false);
			car.transform.parent = new GameObject("Level", typeof(ParkingGame.Levels.LevelElement)).transform;
			foreach (System.Type part in new[] { typeof(BoxCollider), typeof(Rigidbody), typeof(Drivetrain), typeof(Axles), typeof(CarDynamics), typeof(SoundController), typeof(TouchScreenCarController), typeof(Car) }) car.AddComponent(part);
			car.SetActive(true);
			GameObject managerObject = Inactive("GameManager");
			ParkingGame.Gameplay.GameManager manager = managerObject.AddComponent<ParkingGame.Gameplay.GameManager>();
			// Disabled so its per-frame updates do not run. The vehicle-loaded step is called
			// directly below instead.
			manager.enabled = false;
			managerObject.SetActive(true);
			GameObject go = new GameObject("LevelNumber", typeof(exSpriteFont), typeof(Label), typeof(SetLevelName));
			PlayerLoop.Frame();
			// The level name is set after the first frame and before the vehicle-loaded call, so
			// the label is expected to update in response to that call.
			GameSettings.Instance.levelSettings.LevelName = levelName;

			// OnVehicleLoaded is a non-public instance method, so it is found and invoked by
			// reflection with no arguments.
			typeof(ParkingGame.Gameplay.GameManager).GetMethod("OnVehicleLoaded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(manager, null);

			Assert.Equal(shown, go.GetComponent<Label>().Text);
		}
	}
}
