/*
 * Plays the shipped Template levels from the game scene, with prefabs registered under the
 * resource paths the level build reads. FinishAssets has to run before PlayTheMode so the waypoint
 * and parking spot prefabs exist when the level is built. The tests then send OnTriggerEnter to
 * the placed objects directly, so no physics is needed. The first test goes from level01 to
 * level02 through the end screen buttons. The second checks level02's points of interest and time
 * bonus, and the third checks that an upgraded car loads its upgrade setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using Settings;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.LevelFlow
{
	public class ShippedLevelTests : LevelFlowTest
	{
		/// <summary>The prefabs the shipped levels place beside the car and cones: a waypoint and the parking spot.</summary>
		static void FinishAssets()
		{
			LevelAssets();
			GameObject waypoint = Asset("Waypoint", typeof(BoxCollider), typeof(Waypoint));
			// The waypoint and parking spot colliders are both triggers, which matches how the
			// tests reach them through OnTriggerEnter.
			waypoint.GetComponent<BoxCollider>().isTrigger = true;
			Resources.Register("Prefabs/PerLevel/Waypoints/Waypoint", waypoint);
			// The lowercase "waypoint" path under Particles is a separate asset: a WaypointVisual
			// with its renderer, registered beside the collider prefab.
			Resources.Register("Prefabs/Particles/waypoint", Asset("waypoint", typeof(WaypointVisual), typeof(MeshRenderer)));
			GameObject spot = Asset("ParkingSpot", typeof(BoxCollider), typeof(PreciseParkingFinish), typeof(VehicleVisualPlacementLift));
			spot.GetComponent<BoxCollider>().isTrigger = true;
			Resources.Register("Prefabs/PerLevel/Finish/ParkingSpot", spot);
		}

		/// <summary>
		/// Mode and difficulty are set before the scene starts. The WaypointManager is created
		/// before GameScene, and the optional callback runs after GameScene but before loading, so
		/// objects it adds are present when the level loads. After loading, two frames of full
		/// throttle are the player's first input, and throttle is then reset to zero so no further
		/// input reaches the car.
		/// </summary>
		void PlayTheMode(Action scene = null)
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
			new GameObject("WaypointManager", typeof(WaypointManager));
			GameScene();
			scene?.Invoke();
			LoadToWaitingForPlayer();
			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Frames(2);
			PlayerInput.Instance.Throttle = 0f;
		}

		[Fact]
		public void Level01IsDrivenThroughItsWaypointsIntoTheSpotAndNextPlaysLevel02()
		{
			FinishAssets();
			Camera gui = MakeGuiCamera();
			PlayTheMode();
			Assert.Equal("level01", Game.CurrentLevelSettings.LevelName);
			// Sorting by Index makes the visits happen in order, and level01 must hold exactly the
			// indexes 0 and 1.
			Waypoint[] waypoints = Object.FindObjectsOfType<Waypoint>().OrderBy(w => w.Index).ToArray();
			Assert.Equal(new[] { 0, 1 }, waypoints.Select(w => w.Index).ToArray());
			// The two buttons sit at x = -2 and x = 2, so a touch at one button's position reaches
			// only that button.
			GameObject next = ButtonWith<LoadNextLevelCommand>("Next", new Vector3(-2f, 0f, 0f)).gameObject;
			GameObject skip = ButtonWith<UnlockNextLevelCommand>("Skip", new Vector3(2f, 0f, 0f)).gameObject;

			Collider body = Game.Vehicle.GetComponent<Collider>();
			// Each waypoint gets OnTriggerEnter with the car's own collider, so all are visited
			// without driving, and VisitedAll must hold before parking.
			foreach (Waypoint waypoint in waypoints) waypoint.SendMessage("OnTriggerEnter", body);
			Assert.True(WaypointManager.Instance.VisitedAll);
			Game.Vehicle.transform.position = Object.FindObjectOfType<PreciseParkingFinish>().transform.position;
			// The car is placed on the spot and told it entered the collider tagged
			// TruckPlacement. The wait allows up to 600 PlayerLoop steps, and on failure it
			// reports the game state and any frame exceptions.
			Game.Vehicle.SendMessage("OnTriggerEnter", GameObject.FindWithTag("TruckPlacement").GetComponent<Collider>());
			Assert.True(PlayerLoop.Until(() => Game.GameState == GameState.EndGameScreen, 600), Game.GameState + string.Join("\n", PlayerLoop.Exceptions));
			Assert.Equal(GameResult.Finished, Game.GameResult);
			Assert.Equal(3, Game.CurrentScoreData.StarCount);
			// Level02 is not unlocked yet, so Next starts hidden and only Skip, which runs
			// UnlockNextLevelCommand, is shown.
			Assert.False(next.activeSelf);
			Assert.True(skip.activeSelf);

			// A touch is a Began then an Ended at the same point, and after Skip the Next button
			// must appear.
			Touch(gui, skip.transform.position, TouchPhase.Began);
			Touch(gui, skip.transform.position, TouchPhase.Ended);
			Assert.True(next.activeSelf);
			Touch(gui, next.transform.position, TouchPhase.Began);
			Touch(gui, next.transform.position, TouchPhase.Ended);
			// Next reloads the game scene, and PlayTheMode runs again only after loading has
			// finished, so the second level is built in the fresh scene.
			Assert.True(PlayerLoop.Until(() => !UnitySceneManager.IsLoading && UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName), 60));
			PlayTheMode();
			Assert.Equal("level02", Game.CurrentLevelSettings.LevelName);
			Assert.Single(Object.FindObjectsOfType<PreciseParkingFinish>());
			Assert.Equal(VehicleType.Car0, GameSettings.Instance.loadedLevelSettings.VehicleType);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void Level02sPointsOfInterestAddTheirBonusOnceAndTheLastOneEndsTheLevel()
		{
			FinishAssets();
			GameObject point = Asset("Point", typeof(BoxCollider), typeof(PointOfInterest));
			GameObject visual = Asset("Visual", typeof(MeshRenderer));
			// The visual is a child of the point, and its _TintColor is what the test later
			// expects to fade to alpha 0 after a visit.
			visual.transform.SetParent(point.transform, false);
			PointOfInterest prefab = point.GetComponent<PointOfInterest>();
			prefab.visualGameObject = visual;
			prefab.visualRenderer = visual.GetComponent<MeshRenderer>();
			prefab.materialColorPropertyName = "_TintColor";
			prefab.visualsColor = new Color(1f, 1f, 0f, 0.5f);
			prefab.colorChangeSpeed = 2f;
			prefab.visualToCollidrScaleFactor = 1f;
			Resources.Register("Prefabs/PerLevel/PointsOfInterest/Point", point);
			new GameObject("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioManager));
			MessageLabel label = new GameObject("Label", typeof(exSpriteFont), typeof(MessageLabel)).GetComponent<MessageLabel>();
			GameObject messages = new GameObject("Messages");
			// Messages stays inactive while the label is assigned, so MessageDisplayManager's
			// Awake and OnEnable run with label already set.
			messages.SetActive(false);
			messages.AddComponent<MessageDisplayManager>().label = label;
			messages.SetActive(true);
			MakeGuiCamera();
			// Setting LevelName plays level02 directly instead of going through level01.
			GameSettings.Instance.levelSettings.LevelName = "level02";
			PointsOfInterestManager manager = null;
			// The callback runs after GameScene and before the level loads, and the lambda stores
			// the new manager in the local.
			PlayTheMode(() => manager = new GameObject("PointsOfInterest", typeof(PointsOfInterestManager)).GetComponent<PointsOfInterestManager>());
			manager.allowGameFinishOnLastPoint = true;
			List<PointOfInterest> visited = new List<PointOfInterest>();
			// Every PointOfInterestVisited event appends its point, so the list shows both the
			// order of visits and whether the duplicate entry was reported.
			manager.PointOfInterestVisited += visited.Add;

			Assert.Equal("level02", Game.CurrentLevelSettings.LevelName);
			Assert.Equal(2, manager.pointsCount);
			// The points are sorted by z so that points[0] and points[1] have a fixed order.
			PointOfInterest[] points = manager.GetAllPoints().OrderBy(p => p.transform.position.z).ToArray();
			float limit = Game.TimeLimit;
			Collider body = Game.Vehicle.GetComponent<Collider>();
			points[0].SendMessage("OnTriggerEnter", body);
			// Entering the first point twice must count once: the time limit grows by 10 seconds
			// only once and visitedPoints is 1.
			points[0].SendMessage("OnTriggerEnter", body);
			// The test expects the tint fade, at colorChangeSpeed 2, to finish within this half
			// second.
			PlayerLoop.Seconds(0.5f);
			Assert.Equal(limit + 10f, Game.TimeLimit);
			Assert.Equal(1, manager.visitedPoints);
			Assert.Contains(MessageDisplayManager.Instance.labels, l => l.font.text == "Bonus time: +10 sec.");
			Assert.Equal(0f, points[0].visualRenderer.material.GetColor("_TintColor").a);
			Assert.Equal(GameState.Playing, Game.GameState);

			points[1].SendMessage("OnTriggerEnter", body);
			// The visited list equals the two points in order, so the second entry of points[0]
			// added nothing. The last point ends the level straight into EndGameAnimation with a
			// Finished result.
			Assert.Equal(points, visited);
			Assert.Equal(GameState.EndGameAnimation, Game.GameState);
			Assert.Equal(GameResult.Finished, Game.GameResult);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void AnUpgradedCar0IsPlayedWithItsShippedUpgradeSetup()
		{
			LevelAssets();
			new GameObject("SettingsLoader", typeof(SettingsLoader));
			// SettingsLoader must exist before the upgrade, and UpgradeVehicle must report success
			// for Car0.
			Assert.True(global::Garage.GarageUpgrades.UpgradeVehicle(VehicleType.Car0));

			PlayTheMode();

			// Exactly one setup is loaded, and it is the text of Car0's upgradeLevel01.txt under
			// the resource root.
			Assert.Equal(new[] { File.ReadAllText(Path.Combine(Resources.RootPath, "UnityCarSettingsUpgrades", "Car0", "upgradeLevel01.txt")) }, Setup.LoadedSetups);
		}
	}
}
