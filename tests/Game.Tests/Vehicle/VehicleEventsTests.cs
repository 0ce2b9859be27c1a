/*
 * Checks what a car and its trailer report: placement zone entry and exit, checkpoints,
 * collisions, speed and direction, and engine stop and start. It also covers the lights, exhaust
 * and collision effects on the car. Each test builds a level-like scene with Manager, loads the
 * Car0 settings, places the car and fires Unity messages such as OnTriggerEnter and
 * OnCollisionEnter through SendMessage. Handlers append to the shared log, and its order is
 * compared as a whole.
 */
using System.Collections.Generic;
using ParkingGame.Cameras;
using ParkingGame.Levels;
using ParkingGame.VehicleSettings;
using UnityEngine;
using Xunit;

namespace Game.Tests.VehicleControls
{
	public class VehicleEventsTests : VehicleTest
	{
		readonly List<string> log = new List<string>();

		/// <summary>
		/// A box trigger with the given tag, rotated to face forward. Forward and back zones are
		/// used to expect a correct and a wrong approach angle.
		/// </summary>
		static Collider Zone(string name, string tag, Vector3 forward)
		{
			GameObject go = new GameObject(name, typeof(BoxCollider));
			go.tag = tag;
			go.transform.rotation = Quaternion.LookRotation(forward);
			return go.GetComponent<Collider>();
		}

		/// <summary>
		/// Placed 6 units behind the car under the same parent, and kept inactive until its
		/// collider, body and Trailer component are all added.
		/// </summary>
		static Trailer MakeTrailer(Car car)
		{
			GameObject go = new GameObject("Trailer");
			go.SetActive(false);
			go.transform.parent = car.transform.parent;
			go.transform.position = car.transform.position + new Vector3(0f, 0f, -6f);
			go.AddComponent<BoxCollider>();
			go.AddComponent<Rigidbody>();
			go.AddComponent<Trailer>();
			go.SetActive(true);
			return go.GetComponent<Trailer>();
		}

		[Fact]
		public void CarAndTrailerRaiseZoneCheckpointAndCollisionEventsAndReportMotion()
		{
			Manager();
			CameraRig();
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			Car car = MakeCar(new Vector3(0f, 0f, 20f));
			Trailer trailer = MakeTrailer(car);
			PlayerLoop.Frame();
			VehicleLoaded();
			car.EndGameTriggerEntered += t => log.Add("in " + t.name);
			car.EndGameTriggerExited += t => log.Add("out " + t.name);
			car.CheckpointTriggerEntered += t => log.Add("checkpoint " + t.name);
			car.VehicleCollision += c => log.Add("hit " + c.gameObject.name);
			trailer.EndGameTriggerEntered += (t, i) => log.Add("trailer in " + t.name + " " + i);

			// Two overlapping zones: only the first entry and the last exit are expected in the
			// log, so ZoneA gives in and ZoneB gives out. The approach flag stays true until both
			// zones are left.
			Collider zoneA = Zone("ZoneA", "TruckPlacement", Vector3.forward), zoneB = Zone("ZoneB", "TruckPlacement", Vector3.forward);
			car.SendMessage("OnTriggerEnter", zoneA);
			car.SendMessage("OnTriggerEnter", zoneB);
			Assert.True(car.CorrectApproachAngle);
			car.SendMessage("OnTriggerExit", zoneA);
			car.SendMessage("OnTriggerExit", zoneB);
			Assert.False(car.CorrectApproachAngle);
			// A zone facing back gives a wrong angle for the trailer, yet its entry is still
			// reported, with index 0.
			trailer.SendMessage("OnTriggerEnter", Zone("TrailerZone", "TrailerPlacement", Vector3.back));
			Assert.False(trailer.CorrectApproachAngle);
			// A checkpoint touched by the trailer is expected on the car's
			// CheckpointTriggerEntered.
			trailer.SendMessage("OnTriggerEnter", Zone("Gate", "Checkpoint", Vector3.forward));

			Collider wall = new GameObject("Wall", typeof(BoxCollider)).GetComponent<Collider>();
			Collider cone = new GameObject("Cone", typeof(BoxCollider)).GetComponent<Collider>();
			// The cone's layer is expected to keep its hits out of the log for both car and
			// trailer.
			cone.gameObject.layer = LayerMask.NameToLayer("IgnoreVehicleCollisions");
			car.CarController.SpeedControl = true;
			car.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(0f, 0f, -8f), car.transform.position));
			car.SendMessage("OnCollisionEnter", Hit(cone, new Vector3(0f, 0f, -8f), car.transform.position));
			// The trailer's wall hit is expected through the car's VehicleCollision, which gives
			// two hit Wall entries. A hit is also expected to turn SpeedControl off.
			trailer.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(3f, 0f, 0f), trailer.transform.position));
			trailer.SendMessage("OnCollisionEnter", Hit(cone, new Vector3(3f, 0f, 0f), trailer.transform.position));
			Assert.False(car.CarController.SpeedControl);
			Assert.Equal(new[] { "in ZoneA", "out ZoneB", "trailer in TrailerZone 0", "checkpoint Gate", "hit Wall", "hit Wall" }, log);

			// A velocity of -5 along z: Velocity is the speed 5, and DrivingDirection keeps the
			// sign and gives -5.
			car.Rigidbody.velocity = new Vector3(0f, 0f, -5f);
			PlayerLoop.Frames(2);
			Assert.Equal(5f, car.Velocity, 3);
			Assert.Equal(-5f, car.DrivingDirection, 3);

			// Stopping the engine is expected to freeze both bodies, and starting it to free the
			// trailer again.
			car.StopEngine();
			Assert.True(car.Rigidbody.isKinematic);
			Assert.True(trailer.Rigidbody.isKinematic);
			car.StartEngine();
			Assert.False(trailer.Rigidbody.isKinematic);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void LightsExhaustAndCollisionEffectsFollowTheCar()
		{
			Manager();
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			CameraRig().distance = 5f;
			LensFlare left = new GameObject("L", typeof(LensFlare)).GetComponent<LensFlare>();
			LensFlare right = new GameObject("R", typeof(LensFlare)).GetComponent<LensFlare>();
			LensFlare front = new GameObject("F", typeof(LensFlare)).GetComponent<LensFlare>();
			left.brightness = right.brightness = front.brightness = 2f;
			ParticleSystem exhaust = new GameObject("Exhaust", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			ParticleSystem[] sparks = { new GameObject("Spark0", typeof(ParticleSystem)).GetComponent<ParticleSystem>(), new GameObject("Spark1", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			CarLights lights = null;
			// The effect parts are added through the MakeCar callback and wired to the car
			// object's own Drivetrain and Car components.
			Car car = MakeCar(Vector3.zero, go =>
			{
				lights = go.AddComponent<CarLights>();
				lights.materialLeft = new Material(Shader.Find("Diffuse"));
				lights.materialRight = new Material(Shader.Find("Diffuse"));
				lights.leftFlares = new[] { left };
				lights.rightFlares = new[] { right };
				lights.frontFlares = new[] { front };
				ExhaustParticleController pipe = go.AddComponent<ExhaustParticleController>();
				pipe.particle = exhaust;
				pipe.drivetrain = go.GetComponent<Drivetrain>();
				VehicleEffectsManager effects = go.AddComponent<VehicleEffectsManager>();
				effects.collisionEffect = sparks;
				effects.vehicle = go.GetComponent<Car>();
			});
			AnalogInputHelper throttle = new GameObject("ThrottleStick", typeof(AnalogInputHelper)).GetComponent<AnalogInputHelper>();
			throttle.name = "Throttle";
			// At zero throttle the exhaust rate is expected at 1.4. Half of maxPowerRPM raises it
			// to 8.4, and full throttle raises it to 14 at full alpha.
			throttle.SetValue(0f);
			PlayerLoop.Frame();
			Assert.Equal(1.4f, exhaust.emissionRate, 3);

			// With the left blinkers on, after 1.5 seconds the left flare and material are
			// expected inside their blink range while the right side stays off. Front lights at 2
			// keep the front flare near its brightness of 2.
			car.LeftBlinkers = true;
			car.FrontLights = 2;
			car.Drivetrain.rpm = car.Drivetrain.maxPowerRPM / 2f;
			PlayerLoop.Seconds(1.5f);
			Assert.InRange(left.brightness, 0.5f, 2f);
			Assert.InRange(lights.materialLeft.GetFloat("_Intensity"), 0.25f, 1f);
			Assert.Equal(0f, right.brightness);
			Assert.Equal(0f, lights.materialRight.GetFloat("_Intensity"));
			Assert.InRange(front.brightness, 1.9f, 2.01f);
			Assert.Equal(8.4f, exhaust.emissionRate, 3);
			throttle.SetValue(1f);
			PlayerLoop.Frame();
			Assert.Equal(14f, exhaust.emissionRate, 3);
			Assert.Equal(1f, exhaust.startColor.a, 3);

			Collider wall = new GameObject("Wall", typeof(BoxCollider)).GetComponent<Collider>();
			Vector3 point = new Vector3(0f, 0.5f, 2f);
			// Sparks are expected at the contact point plus one unit up. A second hit two frames
			// later starts no new system, and one 0.3 seconds later starts the second system.
			car.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(0f, 0f, -8f), point));
			PlayerLoop.Frames(2);
			Assert.True(sparks[0].isPlaying);
			Assert.Equal(point + Vector3.up, sparks[0].transform.position);
			car.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(0f, 0f, -8f), point));
			PlayerLoop.Frames(2);
			Assert.False(sparks[1].isPlaying);
			PlayerLoop.Seconds(0.3f);
			car.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(0f, 0f, -8f), point));
			PlayerLoop.Frames(2);
			Assert.True(sparks[1].isPlaying);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
