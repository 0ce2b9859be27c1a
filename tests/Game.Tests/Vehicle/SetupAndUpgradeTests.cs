/*
 * Exercises vehicle setup pieces one at a time. These are action triggers that react only to
 * vehicle colliders and reset on restart, the settings loader, upgrade levels applied to car
 * physics, the cube car's input, and placement snapping with object sounds. Each test builds the
 * fewest objects it needs, drives them directly or through PlayerLoop, and asserts on the
 * resulting fields.
 */
using ParkingGame;
using ParkingGame.VehicleModifications;
using UnityEngine;
using Xunit;

namespace Game.Tests.VehicleControls
{
	public class SetupAndUpgradeTests : VehicleTest
	{
		/// <summary>
		/// Records each hook call in order, so the whole sequence can be compared as one string.
		/// </summary>
		class GateTrigger : VehicleActionTrigger
		{
			public string log = "";

			protected override void ResetTriggerState() { log += "reset "; }

			protected override void VehicleEnteredTrigger(Collider collider) { log += "in " + collider.name + " "; }

			protected override void VehicleExitedTrigger(Collider collider) { log += "out " + collider.name + " "; }
		}

		[Fact]
		public void ActionTriggersReactToVehiclesOnlyAndResetOnRestart()
		{
			GateTrigger gate = new GameObject("Gate", typeof(BoxCollider), typeof(GateTrigger)).GetComponent<GateTrigger>();
			Manager();
			Collider body = new GameObject("CarBody", typeof(BoxCollider)).GetComponent<Collider>();
			// Only the body goes on the Vehicle layer. The ball stays on the default layer and is
			// expected to be ignored on both enter and exit.
			body.gameObject.layer = LayerMask.NameToLayer("Vehicle");
			Collider ball = new GameObject("Ball", typeof(BoxCollider)).GetComponent<Collider>();
			gate.SendMessage("OnTriggerEnter", ball);
			gate.SendMessage("OnTriggerEnter", body);
			gate.SendMessage("OnTriggerExit", ball);
			gate.SendMessage("OnTriggerExit", body);
			// Calls GameManager's restart step by reflection, which is expected to reach
			// ResetTriggerState; Manager above supplies the GameManager instance this needs.
			GameRestart();
			Assert.Equal("in CarBody out CarBody reset ", gate.log);
		}

		[Fact]
		public void SettingsLoaderHandsTheCarSetupToThePhysicsAndLeavesNoLoaderOnTheCar()
		{
			Manager();
			Car car = MakeCar(Vector3.zero);
			new GameObject("SettingsLoader", typeof(SettingsLoader));
			// An empty car string with a null trailer is expected to load nothing. The second call
			// is expected to record only the car string and to leave no Setup on the car.
			SettingsLoader.LoadCar("", null);
			SettingsLoader.LoadCar("car setup", "trailer setup");

			Assert.Equal(new[] { "car setup" }, Setup.LoadedSetups);
			Assert.Null(car.GetComponent<Setup>());
		}

		[Fact]
		public void UpgradeLevelsRaiseTheCarsPhysicsValues()
		{
			// One extra axle, so the grip and brake checks below cover otherAxles as well as the
			// front and rear axles.
			Car car = MakeCar(Vector3.zero, go => go.GetComponent<Axles>().otherAxles = new[] { new Axle() });
			car.Drivetrain.shiftTime = 0.5f;
			car.Drivetrain.maxPower = 100f;
			car.Drivetrain.maxTorque = 200f;
			car.CarController.steerTime = 1f;
			car.CarController.steerReleaseTime = 1f;
			UnityCarUpgrades upgrades = new UnityCarUpgrades();
			int changes = 0;
			upgrades.GearUpgrade.LevelChanged += () => changes++;
			upgrades.GearUpgrade.Upgrade();
			upgrades.GearUpgrade.Upgrade();
			upgrades.SpeedUpgrade.Upgrade();
			upgrades.SteerUpgrade.Upgrade();
			upgrades.SteerUpgrade.Upgrade();
			upgrades.GripUpgrade.Upgrade();
			upgrades.GripUpgrade.Upgrade();
			upgrades.GripUpgrade.Upgrade();
			upgrades.BrakesUpgrade.Upgrade();
			upgrades.ApplyUpgrades(car);

			// Steps traced from the expected numbers: gear 0.5 - 2 × 0.15 = 0.2, speed +50 on
			// power and torque, steer 1 - 2 × 0.15 = 0.7, three grip levels give 1.3 and one brake
			// level gives 1800 on every axle.
			Assert.Equal(2, changes);
			Assert.Equal(0.2f, car.Drivetrain.shiftTime, 4);
			Assert.Equal(150f, car.Drivetrain.maxPower);
			Assert.Equal(250f, car.Drivetrain.maxTorque);
			Assert.Equal(0.7f, car.CarController.steerTime, 4);
			Assert.Equal(0.7f, car.CarController.steerReleaseTime, 4);
			foreach (Axle axle in new[] { car.Axles.frontAxle, car.Axles.rearAxle, car.Axles.otherAxles[0] })
			{
				Assert.Equal(1.3f, axle.forwardGripFactor, 4);
				Assert.Equal(1.3f, axle.sidewaysGripFactor, 4);
				Assert.Equal(1800f, axle.brakeFrictionTorque);
			}
		}

		[Fact]
		public void ShiftTimeStopsAtZeroLevelsStopAtZeroAndOnlyCarsAreUpgraded()
		{
			Car car = MakeCar(Vector3.zero);
			car.Drivetrain.shiftTime = 0.5f;
			UnityCarUpgrades upgrades = new UnityCarUpgrades();
			// Ten gear levels would take 0.5 - 10 × 0.15 = -1, so shift time is expected to stop
			// at 0.
			for (int i = 0; i < 10; i++) upgrades.GearUpgrade.Upgrade();
			upgrades.ApplyUpgrades(car);
			Assert.Equal(0f, car.Drivetrain.shiftTime);

			// Brakes have not been upgraded here, so this downgrade starts from level 0.
			upgrades.BrakesUpgrade.Downgrade();
			Assert.Equal(0f, upgrades.BrakesUpgrade.Level);

			// A plain Vehicle rather than a Car: after one brake level it keeps 1500, where the
			// car in the previous test reached 1800.
			GameObject boatLike = new GameObject("Vehicle", typeof(Rigidbody), typeof(Axles), typeof(Vehicle));
			upgrades.BrakesUpgrade.Upgrade();
			upgrades.ApplyUpgrades(boatLike.GetComponent<Vehicle>());
			Assert.Equal(1500f, boatLike.GetComponent<Axles>().frontAxle.brakeFrictionTorque);
		}

		[Fact]
		public void CubeCarDrivesFromThePlayerInput()
		{
			GameObject cube = new GameObject("CubeCar", typeof(Rigidbody), typeof(CubeCarController), typeof(CubeCar));
			AnalogInputHelper throttle = new GameObject("Pedal", typeof(AnalogInputHelper)).GetComponent<AnalogInputHelper>();
			AnalogInputHelper steer = new GameObject("Wheel", typeof(AnalogInputHelper)).GetComponent<AnalogInputHelper>();
			// The helpers are renamed to Throttle and Steer after creation, and the cube car is
			// expected to find its inputs under those names.
			throttle.name = "Throttle";
			steer.name = "Steer";
			throttle.SetValue(1f);
			steer.SetValue(-0.5f);
			PlayerLoop.Seconds(0.5f);
			Rigidbody body = cube.GetComponent<Rigidbody>();
			Assert.True(body.velocity.z > 0.5f);
			// A steer of -0.5 is expected to give a yaw rate of -1.5, three times the input.
			Assert.Equal(-1.5f, body.angularVelocity.y, 4);
			Assert.Equal(1f, cube.GetComponent<CubeCarController>().throttle);
		}

		[Fact]
		public void PlacedObjectsSnapOntoTheRoadAndPlayTheirSound()
		{
			new GameObject("Road", typeof(Road)).transform.position = new Vector3(0f, 2f, 0f);
			GameObject sign = new GameObject("Sign", typeof(FixedHeightMovementHelper));
			sign.transform.position = new Vector3(3f, 7f, 1f);
			// Snap keeps x and z and takes the road's height, so (3, 7, 1) becomes (3, 2, 1).
			sign.GetComponent<MovementHelper>().Snap();
			Assert.Equal(new Vector3(3f, 2f, 1f), sign.transform.position);

			// The proximity clip is registered under its path. The audio object stays inactive
			// until all three sources exist, and the beep is expected on the second source.
			Resources.Register("Audio/Sound/HUD/proximityBeep", Resources.Load<AudioClip>("Audio/Sound/HUD/proximityBeep"));
			GameObject audio = new GameObject("Audio");
			audio.SetActive(false);
			AudioSource[] sources = { audio.AddComponent<AudioSource>(), audio.AddComponent<AudioSource>(), audio.AddComponent<AudioSource>() };
			audio.AddComponent<AudioManager>();
			audio.SetActive(true);
			ObjectSound beeper = new GameObject("Beeper", typeof(ObjectSound)).GetComponent<ObjectSound>();
			beeper.sound = Sound.Proximity;
			beeper.Play();
			Assert.True(sources[1].isPlaying);
			Assert.Equal("proximityBeep", sources[1].clip.name);
		}
	}
}
