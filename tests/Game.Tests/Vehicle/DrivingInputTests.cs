/*
 * Drives a car through its touch controls and checks what reaches the car and its displays. Pedal
 * presses set throttle and brake, the handbrake is held, and device tilt turns into steering. A
 * gear-stick tap shifts to reverse. A probe controller records the inputs the physics does not
 * keep. The loading events must come in order, vehicle first and level second, with frames in
 * between.
 */
using ParkingGame;
using ParkingGame.Cameras;
using ParkingGame.VehicleSettings;
using UnityEngine;
using Xunit;

namespace Game.Tests.VehicleControls
{
	public class DrivingInputTests : VehicleTest
	{
		/// <summary>The car's touch controller, keeping the throttle and handbrake it hands to the physics (which has no field for them).</summary>
		class InputProbe : TouchScreenCarController
		{
			public float throttle, handbrake;

			protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
			{
				// The base call fills every output first; only then are throttle and handbrake
				// copied out for the checks.
				base.GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);
				throttle = throttleInput;
				handbrake = handbrakeInput;
			}
		}

		/// <summary>
		/// Where each control sits in world space; taps and touches use the same points.
		/// </summary>
		static readonly Vector3 ThrottleAt = new Vector3(4f, -3f, 0f);
		static readonly Vector3 BrakesAt = new Vector3(2f, -3f, 0f);
		static readonly Vector3 HandBrakeAt = new Vector3(-4f, -3f, 0f);
		static readonly Vector3 GearStickAt = new Vector3(-4f, 1f, 0f);

		[Fact]
		public void PedalsTiltAndGearStickDriveTheCar()
		{
			Manager();
			GuiCamera();
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			// Manual reverse is switched on so that the gear stick can select reverse.
			VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings.ManualReverse = true;
			// Adds a front outside camera, which the test expects to become the current camera
			// position once reverse is chosen.
			VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.OutsideCameraPositions.Add(new OutsideCameraSetting { RelativePosition = RelativeCameraPosition.Front, Distance = 8f });
			CameraRig();

			Touchable("Throttle", ThrottleAt, typeof(ObserverCollider), typeof(Pedal)).SetActive(true);
			Touchable("Brakes", BrakesAt, typeof(ObserverCollider), typeof(Pedal)).SetActive(true);
			GameObject handBrake = Touchable("HandBrake", HandBrakeAt, typeof(ObserverCollider), typeof(HandBrake));
			handBrake.GetComponent<HandBrake>().model = handBrake.transform;
			handBrake.SetActive(true);
			new GameObject("Steer", typeof(SteeringAccelerometer));

			GameObject stickObject = Touchable("GearStick", GearStickAt, typeof(ObserverCollider), typeof(GearStick));
			GearStick stick = stickObject.GetComponent<GearStick>();
			// The stick has two states, 0 and 1, and starts at 1; the indicator lamps are indexed
			// by state, with R at 0 and D at 1.
			stick.minState = 0;
			stick.maxState = 1;
			stick.defaultState = 1;
			stickObject.SetActive(true);
			GameObject reverseLamp = new GameObject("R");
			GameObject driveLamp = new GameObject("D");
			GameObject indicatorObject = new GameObject("GearIndicator");
			indicatorObject.SetActive(false);
			GearIndicator indicator = indicatorObject.AddComponent<GearIndicator>();
			indicator.gearStick = stick;
			indicator.states = new[] { reverseLamp, driveLamp };
			indicatorObject.SetActive(true);
			Transform wheel = new GameObject("SteeringIndicator", typeof(SteeringIndicator)).transform;

			Transform steeringWheel = null;
			// The callback adds a steering wheel under the car object while the car is being
			// built.
			Car car = MakeCar<InputProbe>(new Vector3(0f, 0f, 50f), go =>
			{
				steeringWheel = new GameObject("SteeringWheel", typeof(SteeringWheel)).transform;
				steeringWheel.parent = go.transform;
			});
			InputProbe probe = (InputProbe)car.CarController;
			PlayerLoop.Frame();
			VehicleLoaded();
			PlayerLoop.Frames(2);
			LevelLoaded();
			PlayerLoop.Frames(3);
			// With the stick at state 1 the test expects drivetrain gear 2 and the D lamp lit.
			Assert.Equal(2, car.Drivetrain.gear);
			Assert.True(driveLamp.activeSelf);
			Assert.False(reverseLamp.activeSelf);

			Touch(ThrottleAt, TouchPhase.Began);
			PlayerLoop.Frames(3);
			Assert.Equal(1f, probe.throttle);
			Assert.Equal(0f, car.CarController.brakeInput);
			Touch(ThrottleAt, TouchPhase.Ended);
			PlayerLoop.Frames(3);
			Assert.Equal(0f, probe.throttle);

			Touch(BrakesAt, TouchPhase.Began);
			PlayerLoop.Frames(3);
			Assert.Equal(1f, car.CarController.brakeInput);
			Touch(BrakesAt, TouchPhase.Ended);

			Touch(HandBrakeAt, TouchPhase.Began);
			PlayerLoop.Frames(3);
			Assert.Equal(1f, probe.handbrake);
			Touch(HandBrakeAt, TouchPhase.Ended);
			PlayerLoop.Frames(3);
			Assert.Equal(0f, probe.handbrake);

			// A tilt of 0.4 on x is expected to give a steering value between 0.5 and 1 within
			// three frames.
			Input.acceleration = new Vector3(0.4f, 0f, 0f);
			PlayerLoop.Frames(3);
			Assert.InRange(car.CarController.steering, 0.5f, 1f);
			// Up vectors are compared instead of Euler angles so that the same rotation written
			// two ways still matches. The on-screen indicator turns -30 degrees per unit of
			// steering, and the in-car wheel turns 270.
			Assert.True(Vector3.Distance(wheel.localRotation * Vector3.up, Quaternion.Euler(0f, 0f, -30f * car.CarController.steering) * Vector3.up) < 0.001f);
			Assert.True(Vector3.Distance(steeringWheel.localRotation * Vector3.up, Quaternion.Euler(0f, 0f, 270f * car.CarController.steering) * Vector3.up) < 0.001f);

			// One tap moves the stick from 1 to 0. The test then expects gear 0, the R lamp on and
			// the D lamp off, and the front camera position selected.
			Tap(GearStickAt);
			PlayerLoop.Frames(3);
			Assert.Equal(0, stick.State);
			Assert.Equal(0, car.Drivetrain.gear);
			Assert.True(reverseLamp.activeSelf);
			Assert.False(driveLamp.activeSelf);
			Assert.Equal(RelativeCameraPosition.Front, CameraSettingsManager.Instance.CurrentCameraPosition);
		}
	}
}
