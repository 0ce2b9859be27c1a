using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of every test: a fresh engine (no objects, time zero, empty prefs in a new folder) and the game's and
	/// plugins' static state as a new process has it (singletons, static events and flags), before and after.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataPath;

		static readonly List<Action> restoreStatics = SnapshotStatics();

		protected EngineTest()
		{
			PlayerLoop.Reset();
			RestoreStatics();
			Resources.Clear();
			DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = DataPath;
			PlayerPrefs.Reload();
		}

		public virtual void Dispose()
		{
			PlayerLoop.Reset();
			Resources.Clear();
			try
			{
				Directory.Delete(DataPath, true);
			}
			catch (IOException)
			{
			}
		}

		/// <summary>The game's and plugins' static state as a new process has it.</summary>
		protected static void RestoreStatics()
		{
			foreach (Action restore in restoreStatics) restore();
		}

		/// <summary>
		/// Records every static field of the game's and plugins' types as it is right after the type's initialisation,
		/// and returns the actions that put it back: plain fields are set again; read-only ones get their object's
		/// fields, or their collection's items, back.
		/// </summary>
		static List<Action> SnapshotStatics()
		{
			List<Action> restore = new List<Action>();
			HashSet<Type> types = new HashSet<Type>();
			foreach (Assembly assembly in new[] { typeof(ApplicationInitialization).Assembly, typeof(iTween).Assembly })
				foreach (Type type in assembly.GetTypes())
				{
					if (!type.IsGenericTypeDefinition) types.Add(type);
					for (Type b = type.BaseType; b != null; b = b.BaseType)
						if (b.IsConstructedGenericType && !b.ContainsGenericParameters && (b.Assembly == assembly)) types.Add(b);
				}
			foreach (Type type in types)
			{
				if (type.Name.Contains("<")) continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsLiteral) continue;
					object value = field.GetValue(null);
					if (!field.IsInitOnly)
					{
						restore.Add(() => field.SetValue(null, value));
						if (value == null || value is string || value.GetType().IsValueType || value is UnityEngine.Object) continue;
					}
					if (value != null) restore.Add(RestoreContents(value));
				}
			}
			return restore;
		}

		static Action RestoreContents(object target)
		{
			if (target is IDictionary dictionary)
			{
				List<DictionaryEntry> entries = new List<DictionaryEntry>();
				foreach (DictionaryEntry entry in dictionary) entries.Add(entry);
				return () =>
				{
					dictionary.Clear();
					foreach (DictionaryEntry entry in entries) dictionary[entry.Key] = entry.Value;
				};
			}
			if (target is IList list && !list.IsFixedSize)
			{
				List<object> items = new List<object>();
				foreach (object item in list) items.Add(item);
				return () =>
				{
					list.Clear();
					foreach (object item in items) list.Add(item);
				};
			}
			if (target is Array || target is Delegate || target is UnityEngine.Object || target.GetType().Assembly != typeof(ApplicationInitialization).Assembly && target.GetType().Assembly != typeof(iTween).Assembly)
				return () => { };
			List<KeyValuePair<FieldInfo, object>> fields = new List<KeyValuePair<FieldInfo, object>>();
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) fields.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(target)));
			return () =>
			{
				foreach (KeyValuePair<FieldInfo, object> pair in fields) pair.Key.SetValue(target, pair.Value);
			};
		}

		/// <summary>A menu window as the scene holds it (a collider, its bounds, placement data), registered under its name.</summary>
		protected static MenuWindow Window(string name, MenuWindowType type = MenuWindowType.NormalWindow, bool isDefault = false)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<BoxCollider>();
			go.AddComponent<BoundsObject>().boundsMode = BoundsObject.BoundsCalculation.MainCollider;
			MenuWindow window = go.AddComponent<MenuWindow>();
			window.defaultPlacementData = new MenuWindow.WindowPlacementData();
			window.windowType = type;
			window.isDefault = isDefault;
			go.SetActive(true);
			return window;
		}

		/// <summary>One finger at the world point, seen through the camera, in the given phase for one frame; it stays down until it ends.</summary>
		protected static void Touch(Camera camera, Vector3 world, TouchPhase phase, int finger = 0)
		{
			Vector3 p = camera.WorldToScreenPoint(world);
			Vector2 screen = new Vector2(p.x, p.y);
			Input.SetTouches(new Touch { fingerId = finger, position = screen, phase = phase });
			PlayerLoop.Frame();
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) Input.SetTouches();
			else Input.SetTouches(new Touch { fingerId = finger, position = screen, phase = TouchPhase.Stationary });
		}

		/// <summary>The GUI camera the scene holds, with the game's DragObserver: orthographic, half height 5, 10 units in front of z = 0.</summary>
		protected static Camera MakeGuiCamera()
		{
			GameObject go = new GameObject("GUICamera");
			go.transform.position = new Vector3(0f, 0f, -10f);
			Camera camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 5f;
			go.AddComponent<DragObserver>();
			return camera;
		}

		/// <summary>A car as the level places it: under a level element, with the vehicle-physics parts and its controller.</summary>
		protected static Car PlacedCar(string name, Vector3 position, Type controller, int layer, Action<GameObject> parts = null)
		{
			GameObject level = new GameObject("Level", typeof(ParkingGame.Levels.LevelElement));
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.parent = level.transform;
			go.transform.position = position;
			go.layer = layer;
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
			go.AddComponent<Rigidbody>();
			go.AddComponent<Drivetrain>();
			go.AddComponent<Axles>();
			go.AddComponent<CarDynamics>();
			go.AddComponent<SoundController>();
			go.AddComponent(controller);
			Car car = go.AddComponent<Car>();
			if (parts != null) parts(go);
			go.SetActive(true);
			return car;
		}

		/// <summary>The game scene's manager with its end-screen buttons, its end animation, crash handling and cameras.</summary>
		protected static ParkingGame.Gameplay.GameManager GameManagerScene()
		{
			new GameObject("EndGameAnimation", typeof(BoxCollider), typeof(ObserverCollider), typeof(EndGameAnimation));
			new GameObject("CrashHandling", typeof(CrashHandling));
			GameObject manager = new GameObject("GameManager");
			manager.SetActive(false);
			ParkingGame.Gameplay.GameManager game = manager.AddComponent<ParkingGame.Gameplay.GameManager>();
			game.reviveBtn = new GameObject("ReviveButton");
			game.DoubleCoinsBtn = new GameObject("DoubleCoinsButton");
			manager.SetActive(true);
			new GameObject("CarCamera", typeof(Camera), typeof(CarCameras));
			GameObject rig = new GameObject("CabinCamera");
			rig.SetActive(false);
			ParkingGame.Cameras.CabinCamera cabin = rig.AddComponent<ParkingGame.Cameras.CabinCamera>();
			GameObject cabCam = new GameObject("CabCam", typeof(Camera));
			cabCam.transform.SetParent(rig.transform, false);
			cabin.cabCam = cabCam.transform;
			cabin.mirrorCameras = new ParkingGame.Cameras.CabinCamera.MirrorCameras();
			rig.SetActive(true);
			return game;
		}

		/// <summary>A GUI button at the world point with the given command on it.</summary>
		protected static T ButtonWith<T>(string name, Vector3 position, Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
			go.AddComponent<ObserverCollider>();
			go.AddComponent<Button>();
			T command = go.AddComponent<T>();
			setup?.Invoke(command);
			go.SetActive(true);
			return command;
		}

		/// <summary>A GameObject with the given components, awake as if the scene held it.</summary>
		protected static GameObject Make(string name, params Type[] components)
		{
			return new GameObject(name, components);
		}
	}
}
