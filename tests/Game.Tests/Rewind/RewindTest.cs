using System;
using System.Reflection;
using ParkingGame;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Performance;
using Settings;
using UnityEngine;

namespace Game.Tests.Rewind
{
	/// <summary>
	/// Base of the rewind and ghost tests: a fresh start of the game (plain singletons and static events
	/// cleared), the game scene a level is played in (game manager, end animation, crash handling,
	/// cameras, the recorder of the game state, a GUI camera) and the shipped level01 with a car prefab
	/// that has four wheels and the car's state recorder.
	/// </summary>
	public abstract class RewindTest : EngineTest
	{
		static int assetCount;

		protected GameManager Game;
		protected GameStateRecorder Recorder;
		protected Camera Gui;

		protected RewindTest()
		{
			DevicePerformance.Instance.InitPerformance();
			PlayerInput.Instance.UseRemote = true;
			PlayerInput.Instance.Throttle = 0f;
			PlayerInput.Instance.Brakes = 0f;
			DragObserver.BlockTouches = false;
			Settings.LevelSettings settings = GameSettings.Instance.levelSettings;
			settings.GameMode = GameMode.Template;
			settings.LevelName = "level01";
			settings.GameDifficulty = GameDifficulty.Normal;
			settings.VehicleType = VehicleType.Car0;
			CarAsset();
		}

		/// <summary>An object as a prefab is (or a part of one under the parent): outside the scene, so nothing of it runs until it is instantiated.</summary>
		protected static GameObject Asset(string name, GameObject parent, params Type[] components)
		{
			GameObject go = (GameObject)Resources.Load("RewindTestAssets/" + (assetCount++));
			go.name = name;
			if (parent != null) go.transform.SetParent(parent.transform, false);
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		protected static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>The level's car: its body on the vehicle layer with a collider part, four wheels with models, the car's recorder.</summary>
		static void CarAsset()
		{
			GameObject car = Asset("Car", null, typeof(LevelElement));
			GameObject body = Asset("Body", car, typeof(Rigidbody), typeof(Drivetrain), typeof(Axles), typeof(CarDynamics), typeof(CarController), typeof(Car), typeof(UnityCarStateRecorder));
			body.layer = LayerMask.NameToLayer("Vehicle");
			GameObject part = Asset("Collider", body, typeof(BoxCollider));
			part.layer = body.layer;
			part.GetComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
			for (int i = 0; i < 4; i++)
			{
				GameObject wheel = Asset("Wheel" + i, body, typeof(Wheel));
				wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -1f : 1f, 0.3f, i < 2 ? 1.4f : -1.4f);
				wheel.GetComponent<Wheel>().model = Asset("Model", wheel);
			}
			UnityCarStateRecorder recorder = body.GetComponent<UnityCarStateRecorder>();
			recorder.recordIntervalLowPerformance = recorder.recordIntervalHighPerformance;
			Resources.Register("Prefabs/PerLevel/Vehicles/Car0/Normal/Car", car);
		}

		/// <summary>The game scene: GUI camera, cameras, end animation, crash handling, the game manager and the state recorder.</summary>
		protected void Scene(float bufferSeconds = 8f)
		{
			Gui = MakeGuiCamera();
			Game = GameManagerScene();
			Recorder = Add<GameStateRecorder>("GameStateRecorder", r => r.bufferLengthSecondsHighPerformance = r.bufferLengthSecondsLowPerformance = bufferSeconds);
		}

		/// <summary>Plays frames until the level is loaded, then the player gives throttle and the game starts.</summary>
		protected void LoadAndStart()
		{
			Xunit.Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.WaitingForPlayer, 600), "state " + Game.GameState + " " + string.Join("\n", PlayerLoop.Exceptions));
			PlayerInput.Instance.Throttle = 1f;
			Xunit.Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.Playing, 10));
			PlayerInput.Instance.Throttle = 0f;
		}

		/// <summary>The car moving at the given speed for the given game seconds, as physics would move it.</summary>
		protected void Drive(float seconds, Vector3 velocity)
		{
			Rigidbody body = Game.Vehicle.GetComponent<Rigidbody>();
			body.velocity = velocity;
			float end = Game.ElapsedTime + seconds;
			while (Game.ElapsedTime < end - 0.001f)
			{
				body.transform.position += velocity * PlayerLoop.FrameStep * Time.timeScale;
				PlayerLoop.Frame();
			}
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

		/// <summary>A GUI control at x on the GUI layer, in front of the menus: a touch box with the given components, inactive.</summary>
		protected static GameObject Control(string name, float x, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.layer = LayerMask.NameToLayer("GUI");
			go.transform.position = new Vector3(x, 0f, -1f);
			go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0f);
			go.AddComponent<ObserverCollider>();
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		protected void Touch(Vector3 world, TouchPhase phase)
		{
			Touch(Gui, world, phase);
		}

		protected void Tap(GameObject control)
		{
			Touch(control.transform.position, TouchPhase.Began);
			Touch(control.transform.position, TouchPhase.Ended);
		}

		protected void Drag(Vector3 from, Vector3 to)
		{
			Touch(from, TouchPhase.Began);
			for (int i = 1; i <= 4; i++) Touch(Vector3.Lerp(from, to, i / 4f), TouchPhase.Moved);
			Touch(to, TouchPhase.Ended);
		}

		protected static bool IsOpen(MenuWindow window)
		{
			return window.CurrentMenuState == MenuWindow.MenuState.Open || window.CurrentMenuState == MenuWindow.MenuState.Opening;
		}

		protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
		{
			Xunit.Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " but was " + actual);
		}
	}
}
