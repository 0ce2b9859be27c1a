/*
 * Tests the in-game lift: a car standing still on the lift's platform starts the sequences from
 * the level's configuration. During a ride the lift camera moves between its views, and the floor
 * meshes and mirrors switch on and off. LiftScene builds the whole hierarchy (switcher, lift,
 * trigger, platform) and plays the level-load steps; an optional callback adds extra objects
 * before the first frame. Config turns a list of floors into consecutive start/end sequences, and
 * FloorsShown reads which floor renderers are enabled.
 */
using ParkingGame.Cameras;
using UnityEngine;
using Xunit;

namespace Game.Tests.SideModes
{
	public class LiftTests : SideModesTest
	{
		/// <summary>
		/// Set by LiftScene.
		/// </summary>
		InGameLift lift;
		LiftAnimationTrigger trigger;
		MeshRenderer[] floors = new MeshRenderer[3];
		Transform[] views = new Transform[3];
		Transform above;
		Car car;

		static LiftLevelConfig Config(string lift, params int[] floors)
		{
			// One sequence is made for each adjacent pair of floors. For example, floors 0, 2, 0
			// give the two sequences 0→2 and 2→0.
			LiftLevelConfig config = new LiftLevelConfig(floors.Length - 1) { liftIdentifier = new LiftIdentifier { liftName = lift } };
			for (int i = 0; i < floors.Length - 1; i++) config.sequenceOfLift[i] = new LiftLevelSequence { startingFloor = floors[i], endFloor = floors[i + 1] };
			return config;
		}

		static Transform At(string name, Vector3 position)
		{
			Transform t = new GameObject(name).transform;
			t.position = position;
			return t;
		}

		/// <summary>
		/// A car park with a three-floor lift (0, 5 and 10 m) named "A" whose trigger sits on its platform, the level's lift
		/// configuration, the lift camera with a view per floor and one above, and the car.
		/// </summary>
		void LiftScene(LiftLevelConfig config, System.Action scene = null)
		{
			Scene();
			WaypointVisualPrefab();
			CameraRig<CarCameras>();
			Add<LiftLevelManager>("LiftLevelManager", m => m.liftConfigs = new[] { config });
			// The lift camera starts disabled; the tests expect it to be enabled only while a ride
			// is running.
			Add<LiftCameraController>("LiftCamera", c => (c.liftCamera = c.gameObject.AddComponent<Camera>()).enabled = false);
			for (int i = 0; i < 3; i++)
			{
				floors[i] = new GameObject("Floor" + i, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
				// The views sit at heights 2, 7 and 12.
				views[i] = At("View" + i, new Vector3(10f, 5f * i + 2f, -10f));
			}
			above = At("Above", new Vector3(0f, 30f, 0f));
			// The lift is a child of the switcher, the trigger a child of the lift, and the
			// platform a child of the trigger, so the trigger and platform ride with the lift.
			LiftFloorSwitcher switcher = Add<LiftFloorSwitcher>("CarPark", s => s.floorToSwitch = new[]
			{
				new LiftFloorCarrier { objectsToSwitch = new[] { floors[0].gameObject } },
				new LiftFloorCarrier { objectsToSwitch = new[] { floors[1].gameObject } },
				new LiftFloorCarrier { objectsToSwitch = new[] { floors[2].gameObject } }
			});
			lift = Add<InGameLift>("Lift", l =>
			{
				l.gameObject.AddComponent<Rigidbody>();
				l.myLiftIdentifier = new LiftIdentifier { liftName = "A" };
				l.floorYPosition = new[] { 0f, 5f, 10f };
				l.speed = 1f;
				l.liftCameraPositions = views;
				l.aboveLiftCameraPosition = above;
				trigger = Add<LiftAnimationTrigger>("Trigger", t =>
				{
					t.myCollider = t.gameObject.AddComponent<BoxCollider>();
					// The 4×6 trigger footprint makes a 1 m offset count as inside and a 4 m
					// offset as outside.
					t.myCollider.size = new Vector3(4f, 2f, 6f);
					Add<LiftAnimationTriggerVisualizer>("Platform", v =>
					{
						v.gameObject.AddComponent<BoxCollider>();
						v.gameObject.AddComponent<VehicleVisualPlacementLift>();
						// This matches the default path that WaypointVisualPrefab registers.
						v.waypointVisualPath = "Prefabs/Particles/waypoint";
					}, t.transform);
				}, l.transform);
			}, switcher.transform);
			// The car starts 30 m from the lift, clear of the trigger.
			car = Vehicle<Car>(new Vector3(0f, 0f, -30f), null, typeof(Drivetrain), typeof(Axles), typeof(CarDynamics), typeof(SoundController), typeof(TouchScreenCarController));
			// Runs after the scene is built but before the first frame, so extra objects wake
			// together with the rest.
			scene?.Invoke();
			PlayerLoop.Frame();
			Step("OnVehicleLoaded");
			Step("OnLevelLoaded");
		}

		bool[] FloorsShown()
		{
			return new[] { floors[0].enabled, floors[1].enabled, floors[2].enabled };
		}

		[Fact]
		public void CarStandingOnTheLiftRidesItsSequencesWithTheLiftCameraAndTheFloorsSwitching()
		{
			GameObject mirrors = new GameObject("Mirrors");
			GameObject mirror = null;
			LiftScene(Config("A", 0, 2, 0), () => mirror = Add<LiftMirrorSwitcher>("Mirror", m => m.mirrors = mirrors).gameObject);
			// Cabin view is selected so the test can check that the mirrors hide during the ride.
			CameraSettingsManager.Instance.ChangeCameraType(CameraType.Cabin);
			Camera liftCamera = LiftCameraController.Instance.liftCamera;
			Assert.Equal(0f, lift.transform.localPosition.y);
			Assert.Equal(new[] { true, false, false }, FloorsShown());

			car.transform.position = trigger.transform.position + new Vector3(1f, 0f, 0.5f);
			// Waits up to 180 frames for the standing car to trigger the lift.
			Assert.True(PlayerLoop.Until(() => lift.triggered, 180));
			// Once triggered, the car is snapped onto the platform.
			Assert.Equal(trigger.myVisualizer.transform.position, car.transform.position);
			Assert.True(liftCamera.enabled);
			Assert.True(LiftCameraController.IsActive);
			Assert.Equal(views[0].position, liftCamera.transform.position);
			Assert.False(mirror.activeSelf || mirrors.activeSelf);
			PlayerLoop.Seconds(1.5f);
			// Halfway through the ride the camera has moved from floor 0's view to the view above,
			// and the lift is passing floor 1.
			Assert.Equal(above.position, liftCamera.transform.position);
			Assert.InRange(lift.transform.localPosition.y, 3.4f, 6.6f);

			PlayerLoop.Seconds(2f);
			Assert.Equal(10f, lift.transform.localPosition.y);
			Assert.Equal(2, lift.currentFloor);
			Assert.Equal(new[] { false, false, true }, FloorsShown());
			Assert.False(liftCamera.enabled);
			Assert.True(mirror.activeSelf && mirrors.activeSelf);
			Assert.False(lift.triggered);

			// Standing on the platform again starts the second sequence, 2→0. After that last
			// sequence the sequence number goes back to 0.
			car.transform.position = trigger.myVisualizer.transform.position;
			Assert.True(PlayerLoop.Until(() => lift.triggered, 300));
			Assert.True(PlayerLoop.Until(() => !lift.triggered, 300));
			Assert.Equal(0f, lift.transform.localPosition.y);
			Assert.Equal(0, lift.currentSequenceNumber);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(1f, 0f, "A", true)]
		[InlineData(1f, 2f, "A", false)]
		[InlineData(4f, 0f, "A", false)]
		[InlineData(1f, 0f, "B", false)]
		public void LiftStartsOnlyForACarStandingStillOnItsPlatformAndOnlyWithItsOwnConfiguration(float offset, float speed, string configured, bool starts)
		{
			// A single sequence, 1→2. The asserted height depends only on whose configuration is
			// loaded: the lift sits at floor 1 (5 m) under its own configuration and at 0 under
			// another lift's.
			LiftScene(Config(configured, 1, 2));

			car.transform.position = trigger.transform.position + new Vector3(offset, 0f, 0f);
			car.Rigidbody.velocity = new Vector3(0f, 0f, speed);
			PlayerLoop.Seconds(3f);

			Assert.Equal(starts, lift.triggered);
			Assert.Equal(configured == "A" ? 5f : 0f, lift.transform.localPosition.y);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void LiftLeftUpstairsByOneLevelIsBackOnItsDefaultFloorInTheNext()
		{
			// The configuration starts at floor 2, so the lift loads at 10 m.
			LiftScene(Config("A", 2, 0));
			Assert.Equal(10f, lift.transform.localPosition.y);

			// The next level configures only lift "B". Preload followed by load should return lift
			// A to floor 0 and show only floor 0.
			LiftLevelManager.Instance.liftConfigs = new[] { Config("B", 2, 0) };
			Step("OnLevelPreload");
			Step("OnLevelLoaded");
			Assert.Equal(0f, lift.transform.localPosition.y);
			Assert.Equal(new[] { true, false, false }, FloorsShown());
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
