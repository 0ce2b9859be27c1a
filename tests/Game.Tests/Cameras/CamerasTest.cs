using System;
using System.Reflection;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.VehicleSettings;
using UnityEngine;

namespace Game.Tests.Cameras
{
	/// <summary>
	/// Base of the camera tests: the game scene's camera rig (orbit camera, cabin rig with mirrors), its game
	/// manager, a car as the level places it and the GUI camera for touches.
	/// </summary>
	public abstract class CamerasTest : EngineTest
	{
		protected GameManager Game;
		protected CarCameras CarCam;
		protected CabinCamera Cabin;
		protected Camera Gui;

		protected static CameraSettingsManager Cameras { get { return CameraSettingsManager.Instance; } }

		/// <summary>An inactive object, so that fields can be set before Awake runs.</summary>
		protected static GameObject Inactive(string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		/// <summary>The game scene: its manager (the test plays the level load), orbit camera and cabin rig.</summary>
		protected void GameScene(Action<GameObject> setupOrbit = null, Action beforeCameras = null)
		{
			GameObject manager = Inactive("GameManager");
			Game = manager.AddComponent<GameManager>();
			Game.enabled = false;
			manager.SetActive(true);
			beforeCameras?.Invoke();

			GameObject orbit = Inactive("CarCamera", typeof(Camera));
			CarCam = orbit.AddComponent<CarCameras>();
			setupOrbit?.Invoke(orbit);
			orbit.SetActive(true);

			GameObject rig = Inactive("CabinCamera");
			Cabin = rig.AddComponent<CabinCamera>();
			Cabin.cabCam = Child(rig, "CabCam").transform;
			Cabin.mirrorCameras = new CabinCamera.MirrorCameras
			{
				leftMirror = Child(rig, "LeftMirror"),
				rightMirror = Child(rig, "RightMirror"),
				middleMirror = Child(rig, "MiddleMirror")
			};
			rig.SetActive(true);
		}

		static Camera Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, typeof(Camera));
			go.transform.SetParent(parent.transform, false);
			return go.GetComponent<Camera>();
		}

		/// <summary>The GUI camera with the game's DragObserver: orthographic, half height 5, 10 units in front of z = 0, seeing the GUI layer.</summary>
		protected void GuiCamera()
		{
			GameObject go = new GameObject("GUICamera");
			go.transform.position = new Vector3(0f, 0f, -10f);
			Gui = go.AddComponent<Camera>();
			Gui.orthographic = true;
			Gui.orthographicSize = 5f;
			Gui.cullingMask = 1 << LayerMask.NameToLayer("GUI");
			go.AddComponent<DragObserver>();
		}

		/// <summary>An inactive GUI control at the position with a touch collider.</summary>
		protected static GameObject Control(string name, float x, params Type[] components)
		{
			GameObject go = Inactive(name, typeof(BoxCollider), typeof(ObserverCollider));
			go.layer = LayerMask.NameToLayer("GUI");
			go.transform.position = new Vector3(x, 0f, 0f);
			go.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0f);
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		/// <summary>A preset button of the camera menu.</summary>
		protected static GameObject PresetButton(RelativeCameraPosition position, float x, CameraType type = CameraType.Outside)
		{
			GameObject go = Control(position.ToString(), x, typeof(SwitchButton), typeof(CameraPositionCommand));
			go.GetComponent<CameraPositionCommand>().cameraPosition = position;
			go.GetComponent<CameraPositionCommand>().cameraType = type;
			go.SetActive(true);
			return go;
		}

		protected void Touch(Vector3 world, TouchPhase phase, int finger = 0)
		{
			Touch(Gui, world, phase, finger);
		}

		protected void Tap(GameObject control)
		{
			Touch(control.transform.position, TouchPhase.Began);
			Touch(control.transform.position, TouchPhase.Ended);
		}

		/// <summary>A car as the level places it (under a level element) with its camera sensors.</summary>
		protected static Car MakeCar(Vector3 position)
		{
			GameObject level = new GameObject("Level", typeof(LevelElement));
			GameObject go = Inactive("Car");
			go.transform.SetParent(level.transform, false);
			go.transform.position = position;
			go.layer = LayerMask.NameToLayer("Vehicle");
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
			go.AddComponent<Rigidbody>();
			go.AddComponent<Drivetrain>();
			go.AddComponent<Axles>();
			go.AddComponent<CarDynamics>();
			go.AddComponent<SoundController>();
			go.AddComponent<CarController>();
			Car car = go.AddComponent<Car>();
			GameObject body = new GameObject("Body", typeof(MeshFilter), typeof(MeshRenderer));
			body.transform.SetParent(go.transform, false);
			body.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(2f, 1.5f, 4f)) };
			body.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.red };
			Sensor(go, RelativeCameraPosition.Center, new Vector3(0f, 0.8f, 0f));
			Sensor(go, RelativeCameraPosition.Bonnet, new Vector3(0f, 1.2f, 1.5f));
			go.SetActive(true);
			return car;
		}

		static void Sensor(GameObject car, RelativeCameraPosition position, Vector3 local)
		{
			GameObject go = new GameObject("Sensor" + position, typeof(CarProximitySensor));
			go.transform.SetParent(car.transform, false);
			go.transform.localPosition = local;
			go.GetComponent<CarProximitySensor>().relativePosition = position;
		}

		/// <summary>The level load's vehicle step: the vehicle's settings (shipped data), then GameManager's own VehicleLoaded.</summary>
		protected static void LoadVehicle()
		{
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			Invoke("OnVehicleLoaded");
		}

		protected static void LevelLoaded()
		{
			Invoke("OnLevelLoaded");
		}

		protected static void Raise(string gameEvent)
		{
			FieldInfo field = typeof(GameManager).GetField(gameEvent, BindingFlags.Instance | BindingFlags.NonPublic);
			((Action)field.GetValue(GameManager.Instance))?.Invoke();
		}

		protected static void Invoke(string method)
		{
			typeof(GameManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameManager.Instance, null);
		}

		protected static void Near(float expected, float actual, float tolerance = 0.01f)
		{
			Xunit.Assert.InRange(actual, expected - tolerance, expected + tolerance);
		}

		protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
		{
			Xunit.Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " got " + actual);
		}
	}
}
