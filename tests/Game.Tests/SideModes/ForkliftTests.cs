/*
 * Tests the port side mode: a forklift checkpoint that loads and unloads a crate, the rules for
 * when the forklift may start, and a port gate that opens for a nearby car. Each forklift test
 * first calls PortScene, then adds its checkpoints, then calls Load, and only then calls
 * DriveInto, which teleports the car and delivers the trigger message by hand. The tests read the
 * checkpoint's floating text (STOP!, WAIT!, GO! or TURN AROUND!) through a private field to follow
 * its state. The gate test builds its own scene and moves the car in and out of the gate's box.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.VehicleSettings;
using ParkingGame.Waypoints;
using PortCustoms;
using UnityEngine;
using Xunit;

namespace Game.Tests.SideModes
{
	public class ForkliftTests : SideModesTest
	{
		/// <summary>
		/// Set by PortScene; the gate test assigns only car.
		/// </summary>
		Car car;
		ForkliftController forklift;
		CarCameras cameras;

		/// <summary>The port level: cameras with free move, and a forklift car whose forks (1 m up) carry a crate that fades in.</summary>
		void PortScene()
		{
			Scene();
			WaypointVisualPrefab();
			cameras = CameraRig<CarCameras>();
			// The free-move camera object is created but not kept; no test reads it directly.
			new GameObject("FreeMove", typeof(BoxCollider), typeof(ObserverCollider), typeof(CameraFreeMove));
			// Settings are loaded before Vehicle builds the car, whose parts are added while it is
			// inactive and wake only when it is activated.
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			car = Vehicle<Car>(Vector3.zero, null, typeof(Drivetrain), typeof(Axles), typeof(CarDynamics), typeof(SoundController), typeof(TouchScreenCarController));
			// The forks are a child of the car. The setup runs while the forks are still inactive,
			// so both animations have their fields set before they wake.
			forklift = Add<ForkliftController>("Forks", f =>
			{
				GameObject crate = new GameObject("Crate", typeof(BoxCollider), typeof(MeshRenderer));
				// Passing false keeps the crate at the forks' local origin.
				crate.transform.SetParent(f.transform, false);
				CrateAnimation fade = f.gameObject.AddComponent<CrateAnimation>();
				fade.crate = crate.transform;
				fade.animationSpeed = 1f;
				PortScriptAnimations lift = f.gameObject.AddComponent<PortScriptAnimations>();
				// The forks rise 1 m along local Y. The main test expects them still at 0 after
				// 0.5 s, partway up after 1.5 s, and at 1 after 2.5 s.
				lift.axisToMoveIn = PortAnimationAxis.Y;
				lift.distanceToCover = 1f;
				lift.animationSpeed = 1f;
			}, car.transform);
		}

		/// <summary>A forklift checkpoint where the car's outline is laid out, with its floating STOP/WAIT/GO text.</summary>
		static ForkliftCheckpoint Checkpoint(int index, Vector3 position, ForkliftCameraAnimationType sweep = ForkliftCameraAnimationType.NoAnimation)
		{
			GameObject timer = new GameObject("Timer");
			new GameObject("Text", typeof(exSpriteFont)).transform.parent = timer.transform;
			timer.SetActive(false);
			GameObject go = new GameObject("ForkliftCheckpoint" + index);
			// The object stays inactive until index, timerObj and animationType are set, so the
			// checkpoint wakes with them.
			go.SetActive(false);
			go.transform.position = position;
			// The trigger box is kept, but the tests send OnTriggerEnter themselves instead of
			// waiting for physics to report it.
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<VehicleVisualPlacementLift>();
			ForkliftCheckpoint checkpoint = go.AddComponent<ForkliftCheckpoint>();
			checkpoint.index = index;
			checkpoint.timerObj = timer;
			checkpoint.animationType = sweep;
			go.SetActive(true);
			return checkpoint;
		}

		/// <summary>The checkpoint's floating text.</summary>
		static string Text(ForkliftCheckpoint checkpoint)
		{
			// Reads the private instance field "timer" by reflection. GetField returns null if
			// that field does not exist, and GetValue then throws.
			return ((exSpriteFont)typeof(ForkliftCheckpoint).GetField("timer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(checkpoint)).text;
		}

		/// <summary>
		/// The first frame wakes and starts the components, then GameManager's private load steps
		/// run in the order a level load uses, then the game starts and one more frame runs.
		/// </summary>
		void Load()
		{
			PlayerLoop.Frame();
			Step("OnVehicleLoaded");
			Step("OnLevelLoaded");
			Game.StartGame();
			PlayerLoop.Frame();
		}

		/// <summary>
		/// The car is placed rather than driven. Speed is always set along world Z whatever the
		/// yaw, and the car's BoxCollider from Vehicle is passed to the checkpoint's
		/// OnTriggerEnter.
		/// </summary>
		void DriveInto(ForkliftCheckpoint checkpoint, Vector3 offset, float speed = 0f, float yaw = 0f)
		{
			car.transform.position = checkpoint.transform.position + offset;
			car.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
			car.Rigidbody.velocity = new Vector3(0f, 0f, speed);
			checkpoint.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
		}

		/// <summary>
		/// Follows the timeline: the crate fades in, the forks lift, the camera sweeps left and
		/// then returns, the wheels unblock, and the second checkpoint lowers the forks before it
		/// hides the crate.
		/// </summary>
		[Fact]
		public void StoppingPreciselyInTheCheckpointLiftsTheCrateWhileTheCameraSweepsAndTheNextCheckpointUnloadsIt()
		{
			PortScene();
			ForkliftCheckpoint load = Checkpoint(0, new Vector3(0f, 0f, 30f), ForkliftCameraAnimationType.Left);
			ForkliftCheckpoint unload = Checkpoint(1, new Vector3(20f, 0f, 60f));
			CrateAnimation crate = forklift.GetComponent<CrateAnimation>();
			Load();
			Assert.Equal("STOP!", Text(load));
			Assert.False(crate.crate.GetComponent<Collider>().enabled);
			// Saved so the test can check that the sweep ends back at this same yaw.
			float yaw = cameras.yawAngle;

			DriveInto(load, Vector3.zero);
			PlayerLoop.Frames(2);
			Assert.True(load.isActive);
			Assert.Equal("WAIT!", Text(load));
			Assert.True(car.GetComponent<Drivetrain>().blockWheels);
			Assert.True(LiftCameraController.IsActive);
			Assert.True(crate.crate.GetComponent<Collider>().enabled);
			// The next waypoint becomes active as soon as loading starts, not when it finishes.
			Assert.Same(unload, WaypointManager.Instance.ActiveWaypoint);
			PlayerLoop.Seconds(0.5f);
			// At 0.5 s the crate is halfway faded in and the forks have not moved yet.
			Assert.InRange(crate.currentValue.a, 0.3f, 0.7f);
			Assert.Equal(0f, forklift.transform.localPosition.y);
			PlayerLoop.Seconds(1f);
			// At 1.5 s the camera has swept about 40 degrees and the forks are moving.
			Assert.InRange(cameras.yawAngle - yaw, 39f, 42f);
			Assert.Equal(1f, crate.currentValue.a);
			Assert.InRange(forklift.transform.localPosition.y, 0.2f, 0.8f);
			PlayerLoop.Seconds(1f);
			Assert.Equal(1f, forklift.transform.localPosition.y);
			Assert.True(forklift.isLifted);
			Assert.False(car.GetComponent<Drivetrain>().blockWheels);
			Assert.False(LiftCameraController.IsActive);
			Assert.Equal("GO!", Text(load));
			Assert.Equal(yaw, cameras.yawAngle);
			Assert.Equal("STOP!", Text(unload));

			// Unloading runs in reverse: at 1.2 s the forks are down with the crate collider still
			// on, and by 2.4 s the crate is gone.
			DriveInto(unload, Vector3.zero);
			PlayerLoop.Seconds(1.2f);
			Assert.Equal(0f, forklift.transform.localPosition.y);
			Assert.True(crate.crate.GetComponent<Collider>().enabled);
			PlayerLoop.Seconds(1.2f);
			Assert.False(crate.crate.GetComponent<Collider>().enabled);
			Assert.False(forklift.isLifted);
			Assert.Equal("GO!", Text(unload));
			Assert.True(WaypointManager.Instance.VisitedAll);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// An exact, still stop gives WAIT!. Moving at 2 m/s, or standing 9 m off, gives STOP!.
		/// Standing 9 m off and facing 180 degrees gives TURN AROUND!. In every case the car is
		/// still inside the finish zone.
		/// </summary>
		[Theory]
		[InlineData(0f, 0f, 0f, "WAIT!")]
		[InlineData(0f, 2f, 0f, "STOP!")]
		[InlineData(9f, 0f, 0f, "STOP!")]
		[InlineData(9f, 0f, 180f, "TURN AROUND!")]
		public void ForkliftStartsOnlyWhenTheCarStandsStillAndPreciselyInItsOutline(float offset, float speed, float yaw, string text)
		{
			PortScene();
			ForkliftCheckpoint checkpoint = Checkpoint(0, new Vector3(0f, 0f, 30f));
			Load();

			DriveInto(checkpoint, new Vector3(0f, 0f, offset), speed, yaw);
			PlayerLoop.Frames(3);

			Assert.True(checkpoint.IsInFinishZone);
			Assert.Equal(text, Text(checkpoint));
			// The forklift animates only in the WAIT! case.
			Assert.Equal(text == "WAIT!", forklift.isAnimating);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// The car's box is 4 m long, so placing its centre at distance + 2 puts its near face at
		/// distance. The gate box reaches 3 m, so 2.5 overlaps it and 4.5 does not.
		/// </summary>
		[Theory]
		[InlineData(2.5f, true)]
		[InlineData(4.5f, false)]
		public void PortGateOpensForACarInsideItsAreaDropsItsColliderAndClosesOnceTheCarHasLeft(float distance, bool opens)
		{
			Scene();
			GameObject gate = new GameObject("Gate");
			// The gate stays inactive until the barrier, its collider and the trigger exist.
			gate.SetActive(false);
			GameObject barrier = new GameObject("Barrier");
			barrier.transform.SetParent(gate.transform, false);
			PortScriptAnimations arm = barrier.AddComponent<PortScriptAnimations>();
			arm.transformType = PortAnimationTransformType.Rotation;
			arm.axisToMoveIn = PortAnimationAxis.Z;
			arm.distanceToCover = 90f;
			arm.animationSpeed = 1f;
			// The arm collider is a child of the barrier, so it rotates with the arm. The test
			// expects it disabled only while the gate is open.
			GameObject armCollider = new GameObject("ArmCollider", typeof(BoxCollider), typeof(GateColliderSwitcher));
			armCollider.transform.SetParent(barrier.transform, false);
			gate.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 6f);
			gate.AddComponent<PortScriptAnimationTrigger>();
			gate.SetActive(true);
			car = Vehicle<Car>(new Vector3(0f, 0f, distance + 2f), null, typeof(Drivetrain), typeof(Axles), typeof(CarDynamics), typeof(SoundController), typeof(TouchScreenCarController));
			PlayerLoop.Frame();
			Game.StartGame();
			PlayerLoop.Seconds(2.5f);

			// Compared to one decimal place.
			Assert.Equal(opens ? 90f : 0f, barrier.transform.localEulerAngles.z, 1);
			Assert.Equal(!opens, armCollider.GetComponent<Collider>().enabled);

			// Moves the car 20 m out, well clear of the gate's box, so the gate should close
			// again.
			car.transform.position = new Vector3(0f, 0f, 20f);
			PlayerLoop.Seconds(2.5f);
			Assert.Equal(0f, barrier.transform.localEulerAngles.z, 1);
			Assert.True(armCollider.GetComponent<Collider>().enabled);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
