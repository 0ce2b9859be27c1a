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
			FreshStart();
		}

		/// <summary>
		/// The game as a new start finds it: none of the plain singletons and static event subscribers of an
		/// earlier run, the device's performance established as the boot does, input through remote values.
		/// </summary>
		protected static void FreshStart()
		{
			RestoreStatics();
			DevicePerformance.Instance.InitPerformance();
			PlayerInput.Instance.UseRemote = true;
			PlayerInput.Instance.Throttle = 0f;
			PlayerInput.Instance.Brakes = 0f;
		}

		/// <summary>A game manager that loads no level: the level objects under test are the scene's own.</summary>
		protected GameManager IdleGameManager()
		{
			Game = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
			Game.enabled = false;
			return Game;
		}

		/// <summary>A collider of the vehicle, two levels below its rigidbody as the vehicle prefabs have it.</summary>
		protected static Collider VehicleCollider(string root = "Car")
		{
			GameObject car = new GameObject(root, typeof(Rigidbody));
			GameObject body = new GameObject("Body");
			body.transform.SetParent(car.transform, false);
			GameObject part = new GameObject("Part", typeof(BoxCollider));
			part.layer = LayerMask.NameToLayer("Vehicle");
			part.transform.SetParent(body.transform, false);
			return part.GetComponent<Collider>();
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
			Game = GameManagerScene();
			return Game;
		}

		/// <summary>Plays frames until the level is loaded and waits for the player.</summary>
		protected void LoadToWaitingForPlayer()
		{
			Xunit.Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.WaitingForPlayer, 600), "state " + Game.GameState + " " + string.Join("\n", PlayerLoop.Exceptions));
		}
	}
}
