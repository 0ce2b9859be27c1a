using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ParkingGame.Cameras;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using ParkingGame.Waypoints;
using Settings;
using UnityEngine;

namespace Game.Tests.Finish
{
	/// <summary>
	/// Base of the finishing, scoring and end-screen tests: an empty resources root (the levels a test
	/// needs are registered) and the scene a level is played in: the game manager, end animation,
	/// crash handling, cameras and waypoint manager.
	/// </summary>
	public abstract class FinishTest : EngineTest
	{
		protected const string Level = "level02";
		protected static readonly string[] Levels = { "level01", "level02", "level03" };

		protected GameManager Game;
		protected Camera Gui;
		protected Car Car;
		protected readonly int VehicleLayer = LayerMask.NameToLayer("Vehicle");

		readonly string resourcesRoot;

		protected FinishTest()
		{
			resourcesRoot = Resources.RootPath;
			Resources.RootPath = Path.Combine(DataPath, "Resources");
			foreach (string level in Levels) Resources.Register("Levels/Template/" + level, new TextAsset("") { name = level });

			Settings.LevelSettings settings = GameSettings.Instance.levelSettings;
			settings.GameMode = GameMode.Template;
			settings.LevelName = Level;
			settings.GameDifficulty = GameDifficulty.Normal;
			settings.VehicleType = VehicleType.Car0;
			settings.GameplayType = GameplayType.SinglePlayer;
			GameConfig config = GameConfigDataManager.Instance.Config;
			config.EndGameAtCrash = true;
			config.ScoringMode = ScoringMode.ReversedTime;
			config.TimeSettings.TimeFlow = TimeFlow.Decrease;
			config.TimeSettings.TimeoutBehaviour = TimeoutBehaviour.EndGame;
			PlayerInput.Instance.UseRemote = false;
		}

		public override void Dispose()
		{
			base.Dispose();
			Resources.RootPath = resourcesRoot;
		}

		/// <summary>The mode's level configs (level01.. in order) with their vehicles; the reward of the played level.</summary>
		protected static void ModeConfig(int reward, params VehicleType[] vehicles)
		{
			GameModeConfig mode = new GameModeConfig { LevelsConfig = new Dictionary<string, ModeLevelConfig>() };
			for (int i = 0; i < Levels.Length; i++)
			{
				ModeLevelConfig level = new ModeLevelConfig { VehicleType = i < vehicles.Length ? vehicles[i] : VehicleType.Car0, CustomViewParameters = new Dictionary<string, object>() };
				if (Levels[i] == Level) level.CustomViewParameters["reward"] = reward;
				mode.LevelsConfig[Levels[i]] = level;
			}
			GameConfigDataManager.Instance.Config.ModeConfigs[GameMode.Template] = mode;
			GameConfigDataManager.Instance.Config.GameModeOrder = new[] { GameMode.Template };
		}

		protected static T Add<T>(string name, Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T component = go.AddComponent<T>();
			setup?.Invoke(component);
			go.SetActive(true);
			return component;
		}

		/// <summary>
		/// The level scene: cameras, HUD messages, the end animation, crash handling, waypoint manager
		/// and the game manager (awake, its level load played by Play).
		/// </summary>
		protected void Scene()
		{
			Gui = MakeGuiCamera();
			GameObject carCamera = new GameObject("CarCamera");
			new GameObject("Camera", typeof(Camera)).transform.parent = carCamera.transform;
			carCamera.AddComponent<CarCameras>();
			CameraSettingsManager.Instance.RegisterCabinCam(new GameObject("CabCamera", typeof(Camera)).GetComponent<Camera>());
			GameObject label = new GameObject("Label", typeof(exSpriteFont), typeof(MessageLabel));
			Add<MessageDisplayManager>("Messages", m => m.label = label.GetComponent<MessageLabel>());
			Add<EndGameAnimation>("EndGameAnimation", a =>
			{
				a.gameObject.AddComponent<BoxCollider>();
				a.gameObject.AddComponent<ObserverCollider>();
			});
			Add<CrashHandling>("CrashHandling");
			Add<WaypointManager>("WaypointManager");
			GameObject game = new GameObject("GameManager");
			game.SetActive(false);
			Game = game.AddComponent<GameManager>();
			Game.enabled = false;
			Game.reviveBtn = new GameObject("ReviveButton");
			Game.DoubleCoinsBtn = new GameObject("DoubleCoinsButton");
			game.SetActive(true);
		}

		/// <summary>
		/// GameManager's level load with its own steps: the scores of the mode, the level's elements
		/// and car placed, the level settings (target time in seconds), the finish rule, the vehicle
		/// and then the level loaded; then the player starts driving and the manager runs every frame.
		/// </summary>
		protected void Play(float targetTime, Vector3 carPosition, Action level = null)
		{
			// GameManager's Start, all but the level load it begins.
			LevelScoreDataManager.Instance.AllLevelsUnlocked += (Action)Delegate.CreateDelegate(typeof(Action), Game, "HandleAllLevelsUnlocked");
			LevelScoreDataManager.Instance.LevelUnlocked += (Action<GameMode, GameDifficulty, VehicleType, int>)Delegate.CreateDelegate(typeof(Action<GameMode, GameDifficulty, VehicleType, int>), Game, "HandleLevelUnlocked");
			Game.EnableBtn();
			Game.ReloadCurrentLevelsData();
			level?.Invoke();
			Car = MakeCar(carPosition);
			PlayerLoop.Frame();
			GameFinishMonitor finish = UnityEngine.Object.FindObjectOfType(typeof(GameFinishMonitor)) as GameFinishMonitor;
			if (finish != null)
			{
				typeof(GameManager).GetProperty("FinishMonitor").SetValue(Game, finish);
				finish.FinishGame += (Action)Delegate.CreateDelegate(typeof(Action), Game, "HandleFinishGame");
			}
			LevelDataManager.Instance.LastLoadedLevelData = new LevelData
			{
				Settings = new ParkingGame.Levels.LevelSettings { TargetTime = targetTime },
				Elements = new Dictionary<string, List<LevelElementSerializable>>()
			};
			Step("ResetStateParams");
			PlayerLoop.Frame();
			Step("OnVehicleLoaded");
			PlayerLoop.Frame();
			Step("OnLevelLoaded");
			Game.StartGame();
			typeof(MonoBehaviour).GetField("started", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Game, true);
			Game.enabled = true;
			PlayerLoop.Frame();
		}

		protected void Step(string method)
		{
			typeof(GameManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game, null);
		}

		/// <summary>A car as the level places it, on the vehicle layer, under a level element.</summary>
		protected Car MakeCar(Vector3 position)
		{
			return PlacedCar("Car", position, typeof(TouchScreenCarController), VehicleLayer, go => go.transform.parent.GetComponent<LevelElement>().elementPath = "Vehicles/Car0/Normal/Car");
		}

		/// <summary>A level element with a trigger box of the given size, fields set before it wakes.</summary>
		protected static T Element<T>(string name, Vector3 position, Vector3 size, Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = true;
			T element = go.AddComponent<T>();
			if (element is LevelElement placed) placed.elementPath = name;
			setup?.Invoke(element);
			go.SetActive(true);
			return element;
		}

		/// <summary>The car's collider entering (or leaving) a trigger, as physics reports it to both sides.</summary>
		protected void Enter(Component trigger, bool exit = false)
		{
			string message = exit ? "OnTriggerExit" : "OnTriggerEnter";
			trigger.gameObject.SendMessage(message, Car.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
			Car.gameObject.SendMessage(message, trigger.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The texts the HUD message labels show.</summary>
		protected static List<string> Messages()
		{
			List<string> texts = new List<string>();
			foreach (MessageLabel label in MessageDisplayManager.Instance.labels)
				if (!string.IsNullOrEmpty(label.font.text)) texts.Add(label.font.text);
			return texts;
		}

		/// <summary>A finger tapping the GUI at the world point (down one frame, up the next).</summary>
		protected void Tap(Vector3 world)
		{
			Vector3 p = Gui.WorldToScreenPoint(world);
			Vector2 screen = new Vector2(p.x, p.y);
			Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Began });
			PlayerLoop.Frame();
			Input.SetTouches(new Touch { fingerId = 0, position = screen, phase = TouchPhase.Ended });
			PlayerLoop.Frame();
			Input.SetTouches();
		}

		protected static bool IsOpen(string menu)
		{
			MenuWindow window = MenuManager.Instance.GetMenu(menu);
			return window != null && (window.CurrentMenuState == MenuWindow.MenuState.Open || window.CurrentMenuState == MenuWindow.MenuState.Opening);
		}
	}
}
