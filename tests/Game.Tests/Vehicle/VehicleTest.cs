using System;
using System.Reflection;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using UnityEngine;

namespace Game.Tests.VehicleControls
{
	/// <summary>Base of the vehicle and controls tests: the game manager, a car as a level holds it, and touches.</summary>
	public abstract class VehicleTest : EngineTest
	{
		protected Camera Cam;

		/// <summary>The scene's GameManager with its crash handling and end animation, awake but without the level load (the test plays that part).</summary>
		protected static GameManager Manager()
		{
			new GameObject("EndGameAnimation", typeof(BoxCollider), typeof(ObserverCollider), typeof(EndGameAnimation)).GetComponent<Collider>().enabled = false;
			new GameObject("CrashHandling", typeof(CrashHandling));
			GameObject go = new GameObject("GameManager");
			go.SetActive(false);
			GameManager manager = go.AddComponent<GameManager>();
			manager.enabled = false;
			go.SetActive(true);
			return manager;
		}

		/// <summary>The game scene's camera rig: the outside car camera and the cabin camera, which the camera settings drive on every vehicle load.</summary>
		protected static CarCameras CameraRig()
		{
			CarCameras outside = new GameObject("CarCamera", typeof(Camera), typeof(CarCameras)).GetComponent<CarCameras>();
			GameObject cabin = new GameObject("CabinCamera");
			cabin.SetActive(false);
			CabinCamera rig = cabin.AddComponent<CabinCamera>();
			rig.cabCam = new GameObject("CabCam", typeof(Camera)).transform;
			rig.cabCam.parent = cabin.transform;
			rig.mirrorCameras = new CabinCamera.MirrorCameras();
			cabin.SetActive(true);
			return outside;
		}

		/// <summary>GameManager's own step once the level has placed the vehicle: finds it and raises VehicleLoaded.</summary>
		protected static void VehicleLoaded()
		{
			Invoke("OnVehicleLoaded");
		}

		/// <summary>GameManager's own step at the end of a level load: raises LevelLoaded.</summary>
		protected static void LevelLoaded()
		{
			Invoke("OnLevelLoaded");
		}

		/// <summary>GameManager's own step when the game ends: raises GameFinished.</summary>
		protected static void GameFinished()
		{
			Invoke("OnGameFinished");
		}

		/// <summary>GameManager's own first step of a restart: raises GameRestart.</summary>
		protected static void GameRestart()
		{
			Invoke("OnGameRestart");
		}

		static void Invoke(string method)
		{
			typeof(GameManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameManager.Instance, null);
		}

		/// <summary>A car as the level places it: under a level element, with the vehicle-physics parts and the touch controller.</summary>
		protected static Car MakeCar(Vector3 position, Action<GameObject> parts = null)
		{
			return MakeCar<TouchScreenCarController>(position, parts);
		}

		protected static Car MakeCar<TController>(Vector3 position, Action<GameObject> parts = null) where TController : TouchScreenCarController
		{
			return PlacedCar("Car", position, typeof(TController), 0, parts);
		}

		protected static Collision Hit(Collider other, Vector3 relativeVelocity, Vector3 point)
		{
			return new Collision(other, relativeVelocity, new ContactPoint(point, -relativeVelocity.normalized, null, other));
		}

		/// <summary>The GUI camera with the game's DragObserver: orthographic, half height 5, 10 units in front of z = 0.</summary>
		protected void GuiCamera()
		{
			Cam = MakeGuiCamera();
		}

		/// <summary>An inactive object with a box collider at the position, so fields can be set before Awake.</summary>
		protected static GameObject Touchable(string name, Vector3 position, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = Vector3.one;
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		/// <summary>One finger at the world point in the given phase for one frame; it stays down until it ends.</summary>
		protected void Touch(Vector3 world, TouchPhase phase, int finger = 0)
		{
			Touch(Cam, world, phase, finger);
		}

		protected void Tap(Vector3 world)
		{
			Touch(world, TouchPhase.Began);
			Touch(world, TouchPhase.Ended);
		}
	}
}
