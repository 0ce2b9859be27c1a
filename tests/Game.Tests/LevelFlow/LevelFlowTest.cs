using System;
using System.Reflection;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Performance;
using UnityEngine;

namespace Game.Tests.LevelFlow
{
	/// <summary>
	/// Base of the level-flow tests: a fresh start of the game (no plain singletons left from an earlier test, the
	/// device's performance established as the boot does) and the game scene's objects that a level load uses.
	/// </summary>
	public abstract class LevelFlowTest : EngineTest
	{
		static int assetCount;

		protected GameManager Game;

		protected LevelFlowTest()
		{
			foreach (Type type in typeof(GameManager).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition) continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.IsInitOnly || field.IsLiteral) continue;
					bool singleton = (field.Name == "instance" || field.Name == "_instance") && !field.FieldType.IsValueType;
					if (singleton || typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
				}
			}
			typeof(IOUtils).GetField("dataPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			DevicePerformance.Instance.InitPerformance();
			PlayerInput.Instance.UseRemote = true;
			PlayerInput.Instance.Throttle = 0f;
			PlayerInput.Instance.Brakes = 0f;
		}

		/// <summary>An object as a prefab is: outside the scene, so nothing of it runs until it is instantiated.</summary>
		protected static GameObject Asset(string name, params Type[] components)
		{
			GameObject go = (GameObject)Resources.Load("LevelFlowTestAssets/" + (assetCount++));
			go.name = name;
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		/// <summary>The prefabs of the shipped level: its car (Car0 on the difficulty), its cones and the scenery's ground.</summary>
		protected static void LevelAssets(GameDifficulty difficulty = GameDifficulty.Normal)
		{
			GameObject car = Asset("Car", typeof(LevelElement));
			GameObject body = Asset("Body", typeof(BoxCollider), typeof(Rigidbody), typeof(Drivetrain), typeof(Axles), typeof(CarDynamics), typeof(CarController), typeof(Car));
			body.layer = LayerMask.NameToLayer("Vehicle");
			body.transform.SetParent(car.transform, false);
			Resources.Register("Prefabs/PerLevel/Vehicles/Car0/" + difficulty + "/Car", car);
			Resources.Register("Prefabs/PerLevel/Obstacles/Cone", Asset("Cone", typeof(BoxCollider), typeof(Obstacle)));
			Resources.Register("Prefabs/Common/Ground", Asset("Ground", typeof(BoxCollider), typeof(NestedLevelElement)));
		}

		/// <summary>The game scene's manager with its end-screen buttons, its end animation, crash handling and cameras.</summary>
		protected GameManager GameScene()
		{
			new GameObject("EndGameAnimation", typeof(BoxCollider), typeof(ObserverCollider), typeof(EndGameAnimation));
			new GameObject("CrashHandling", typeof(CrashHandling));
			GameObject manager = new GameObject("GameManager");
			manager.SetActive(false);
			Game = manager.AddComponent<GameManager>();
			Game.reviveBtn = new GameObject("ReviveButton");
			Game.DoubleCoinsBtn = new GameObject("DoubleCoinsButton");
			manager.SetActive(true);
			new GameObject("CarCamera", typeof(Camera), typeof(CarCameras));
			GameObject rig = new GameObject("CabinCamera");
			rig.SetActive(false);
			CabinCamera cabin = rig.AddComponent<CabinCamera>();
			GameObject cabCam = new GameObject("CabCam", typeof(Camera));
			cabCam.transform.SetParent(rig.transform, false);
			cabin.cabCam = cabCam.transform;
			cabin.mirrorCameras = new CabinCamera.MirrorCameras();
			rig.SetActive(true);
			return Game;
		}

		/// <summary>Plays frames until the level is loaded and waits for the player.</summary>
		protected void LoadToWaitingForPlayer()
		{
			Xunit.Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.WaitingForPlayer, 600), "state " + Game.GameState + " " + string.Join("\n", PlayerLoop.Exceptions));
		}
	}
}
