using System;
using System.Collections.Generic;
using System.Reflection;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using UnityEngine;

namespace Game.Tests.SideModes
{
	/// <summary>
	/// Base of the side-mode tests (flight, boat, forklift and port, lift, spaceship): the level scene's GUI camera,
	/// HUD messages, end animation, crash handling, waypoint manager and a game manager whose level load the test
	/// plays step by step; input through remote values.
	/// </summary>
	public abstract class SideModesTest : EngineTest
	{
		protected GameManager Game;
		protected Camera Gui;
		protected readonly int VehicleLayer = LayerMask.NameToLayer("Vehicle");

		protected SideModesTest()
		{
			PlayerInput.Instance.UseRemote = true;
		}

		protected void Scene()
		{
			Gui = MakeGuiCamera();
			GameObject label = new GameObject("Label", typeof(exSpriteFont), typeof(MessageLabel));
			Add<MessageDisplayManager>("Messages", m => m.label = label.GetComponent<MessageLabel>());
			new GameObject("EndGameAnimation", typeof(BoxCollider), typeof(ObserverCollider), typeof(EndGameAnimation)).GetComponent<Collider>().enabled = false;
			new GameObject("CrashHandling", typeof(CrashHandling));
			new GameObject("WaypointManager", typeof(WaypointManager));
			Game = Add<GameManager>("GameManager", g => g.enabled = false);
		}

		/// <summary>The game scene's outside camera rig (with its camera a child) and the registered cabin camera.</summary>
		protected static T CameraRig<T>() where T : CarCameras
		{
			GameObject rig = new GameObject("CarCamera");
			new GameObject("Camera", typeof(Camera)).transform.parent = rig.transform;
			CameraSettingsManager.Instance.RegisterCabinCam(new GameObject("CabCamera", typeof(Camera)).GetComponent<Camera>());
			return rig.AddComponent<T>();
		}

		/// <summary>GameManager's own step of a level load or game end (OnVehicleLoaded, OnLevelLoaded, OnGameFinished, ...).</summary>
		protected void Step(string method)
		{
			typeof(GameManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game, null);
		}

		/// <summary>The component on a new object, its fields set before it wakes.</summary>
		protected static T Add<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			T component = go.AddComponent<T>();
			setup?.Invoke(component);
			go.SetActive(true);
			return component;
		}

		/// <summary>A vehicle as a level places it: under a level element, on the vehicle layer, with its rigidbody and body collider.</summary>
		protected T Vehicle<T>(Vector3 position, Action<T> setup = null, params Type[] parts) where T : Component
		{
			GameObject level = new GameObject("Level", typeof(LevelElement));
			return Add<T>(typeof(T).Name, v =>
			{
				v.transform.position = position;
				v.gameObject.layer = VehicleLayer;
				v.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
				v.gameObject.AddComponent<Rigidbody>();
				foreach (Type part in parts) v.gameObject.AddComponent(part);
				setup?.Invoke(v);
			}, level.transform);
		}

		/// <summary>The waypoint marker prefab that waypoints load.</summary>
		protected static void WaypointVisualPrefab(string path = "Prefabs/Particles/waypoint")
		{
			GameObject holder = new GameObject("Prefabs");
			holder.SetActive(false);
			GameObject visual = new GameObject("waypoint", typeof(WaypointVisual), typeof(MeshRenderer));
			visual.transform.parent = holder.transform;
			Resources.Register(path, visual);
		}

		/// <summary>A level element with a trigger box, fields set before it wakes.</summary>
		protected static T Element<T>(string name, Vector3 position, Vector3 size, Action<T> setup = null) where T : Component
		{
			return Add<T>(name, e =>
			{
				e.transform.position = position;
				BoxCollider box = e.gameObject.AddComponent<BoxCollider>();
				box.size = size;
				box.isTrigger = true;
				setup?.Invoke(e);
			});
		}

		/// <summary>The texts the HUD message labels show.</summary>
		protected static List<string> Messages()
		{
			List<string> texts = new List<string>();
			foreach (MessageLabel label in MessageDisplayManager.Instance.labels)
				if (!string.IsNullOrEmpty(label.font.text)) texts.Add(label.font.text);
			return texts;
		}

		/// <summary>One finger at the GUI's world point in the given phase for one frame; it stays down until it ends.</summary>
		protected void Touch(Vector3 world, TouchPhase phase, int finger = 0)
		{
			Touch(Gui, world, phase, finger);
		}

		protected void Tap(Vector3 world)
		{
			Touch(world, TouchPhase.Began);
			Touch(world, TouchPhase.Ended);
		}

		/// <summary>A collision as physics reports it: contacts between this object's collider and the other's.</summary>
		protected static Collision Hit(Collider mine, Collider other, int contacts = 1)
		{
			ContactPoint[] points = new ContactPoint[contacts];
			for (int i = 0; i < contacts; i++) points[i] = new ContactPoint(mine.transform.position, Vector3.up, mine, other);
			return new Collision(other, Vector3.zero, points);
		}
	}
}
