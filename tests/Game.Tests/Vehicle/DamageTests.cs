/*
 * Tests the car damage, drag, wake-up and sensor parts through VehicleTest's helpers. Each test
 * builds a GameManager, places a car with extra parts added in the setup callback, runs engine
 * frames, and sends collisions by hand through OnCollisionEnter. The first test checks bone
 * deformation, hit points and a part breaking off. The second checks the damage saved for each
 * vehicle type across game ends. The third checks drag, cargo wake-up and the back sensor as a
 * camera target. Each test ends by asserting that the player loop logged no exceptions.
 */
using ParkingGame.Cameras;
using ParkingGame.VehicleDamage;
using ParkingGame.VehicleSettings;
using PluginAgents;
using UnityEngine;
using Xunit;

namespace Game.Tests.VehicleControls
{
	public class DamageTests : VehicleTest
	{
		[Fact]
		public void HitsDeformTheBonesWithinTheLimitAndBreakOffWornParts()
		{
			Manager();
			Transform bone = null, mirror = null;
			CarDamageBones damage = null;
			Car car = MakeCar(new Vector3(10f, 0f, 0f), go =>
			{
				bone = new GameObject("BumperBone").transform;
				bone.parent = go.transform;
				bone.localPosition = new Vector3(0f, 0f, 2f);
				GameObject bumper = new GameObject("Bumper", typeof(MeshFilter));
				bumper.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero } };
				bumper.transform.parent = go.transform;
				mirror = new GameObject("Mirror", typeof(MeshFilter)).transform;
				mirror.parent = go.transform;
				mirror.localPosition = new Vector3(0.6f, 0f, 2f);
				damage = go.AddComponent<CarDamageBones>();
				damage.deformableParts.Add(new DeformablePart { meshFilter = bumper.GetComponent<MeshFilter>(), bones = { bone } });
				// The mirror has only 0.3 hit points, cannot deform and may detach, so the first
				// hits wear it out.
				damage.deformableParts.Add(new DeformablePart { meshFilter = mirror.GetComponent<MeshFilter>(), bones = { mirror }, hitPoints = 0.3f, deformable = false, detachable = true });
			});
			PlayerLoop.Frame();
			Vector3 rest = bone.position;
			Collider wall = new GameObject("Wall", typeof(BoxCollider)).GetComponent<Collider>();

			// Three equal hits at relative speed 20, two units ahead of the car's centre, which
			// sits at x = 10.
			for (int i = 0; i < 3; i++)
			{
				car.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(0f, 0f, -20f), new Vector3(10.3f, 0f, 2f)));
				PlayerLoop.Frame();
			}

			// Together the three hits move the bone exactly maxBoneDeform from rest, so the
			// deformation stops at that limit.
			Assert.Equal(damage.maxBoneDeform, Vector3.Distance(rest, bone.position), 3);
			Assert.True(bone.position.z < rest.z - 0.09f);
			// Each hit costs the bumper 0.2 of its 100 hit points: 100 - 3 × 0.2 = 99.4.
			Assert.Equal(100f - 3 * 0.2f, damage.deformableParts[0].hitPoints, 3);
			// The worn-out mirror leaves the list and becomes a loose body under the car's root.
			Assert.Single(damage.deformableParts);
			Assert.NotNull(mirror.GetComponent<DetachedPart>());
			Assert.NotNull(mirror.GetComponent<Rigidbody>());
			Assert.True(mirror.GetComponent<MeshCollider>().convex);
			Assert.Same(car.transform.root, mirror.parent);
			Assert.Equal(1f - 3 * 0.2f * damage.forntDamageMultiplayer / 100f, damage.carHitPointsPercent(), 4);

			// A hit at speed 4 leaves the hit points unchanged, so slower impacts cause no damage.
			car.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(0f, 0f, -4f), new Vector3(10.3f, 0f, 2f)));
			Assert.Equal(100f - 3 * 0.2f, damage.deformableParts[0].hitPoints, 3);

			// After two frames the repair flag is cleared again and the bumper is back to full hit
			// points.
			damage.repair = true;
			PlayerLoop.Frames(2);
			Assert.False(damage.repair);
			Assert.Equal(100f, damage.deformableParts[0].hitPoints);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// Plays one hit at the given speed, ends the game, then destroys the car so the next drive
		/// starts fresh.
		/// </summary>
		Car Drive(VehicleType type, float hitSpeed)
		{
			Settings.GameSettings.Instance.levelSettings.LevelName = "unconfigured";
			Settings.GameSettings.Instance.levelSettings.VehicleType = type;
			Car car = MakeCar(Vector3.zero, go => go.AddComponent<CarDamageBones>());
			PlayerLoop.Frame();
			VehicleLoaded();
			Collider wall = new GameObject("Wall", typeof(BoxCollider)).GetComponent<Collider>();
			car.SendMessage("OnCollisionEnter", Hit(wall, new Vector3(0f, 0f, -hitSpeed), Vector3.forward));
			GameFinished();
			Object.DestroyImmediate(car.transform.root.gameObject);
			return car;
		}

		static float Saved(VehicleType type)
		{
			return RemotePrefsAgent.GetFloat("VehicleDamageState_" + type);
		}

		[Fact]
		public void DamageIsKeptAndSavedForEachVehicleType()
		{
			Manager();
			CameraRig();
			Drive(VehicleType.Car0, 30f);
			Assert.Equal(30f, Saved(VehicleType.Car0));
			// A 250 hit on the Truck saves 100, the cap, and leaves the Car0 value untouched.
			Drive(VehicleType.Truck, 250f);
			Assert.Equal(100f, Saved(VehicleType.Truck));
			Assert.Equal(30f, Saved(VehicleType.Car0));
			// A tiny hit raises Car0 from 30 to 40, so the kept damage carries into the new drive
			// instead of resetting.
			Drive(VehicleType.Car0, 0.5f);
			Assert.Equal(40f, Saved(VehicleType.Car0));
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void DragWakeUpAndProximitySensorsActOnTheCar()
		{
			Manager();
			CameraRig();
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			Rigidbody cargo = null;
			AerodynamicResistance drag = null;
			Transform backSensor = null;
			Car car = MakeCar(Vector3.zero, go =>
			{
				drag = go.AddComponent<AerodynamicResistance>();
				go.AddComponent<AdditionalRigidbodyHelper>();
				cargo = new GameObject("Cargo", typeof(Rigidbody)).GetComponent<Rigidbody>();
				cargo.transform.parent = go.transform;
				backSensor = new GameObject("BackSensor", typeof(CarProximitySensor)).transform;
				backSensor.parent = go.transform;
				backSensor.GetComponent<CarProximitySensor>().relativePosition = RelativeCameraPosition.Back;
			});
			PlayerLoop.Frame();
			VehicleLoaded();
			car.Rigidbody.mass = 1000f;
			car.Rigidbody.velocity = new Vector3(0f, 0f, 20f);
			PlayerLoop.Frames(2);
			// At 20 units per second the drag force falls in this band and slows the car only
			// slightly.
			Assert.InRange(drag.dragForce, 133.6f, 133.9f);
			Assert.InRange(car.Rigidbody.velocity.z, 19.99f, 19.9999f);
			car.Rigidbody.velocity = new Vector3(0f, 0f, 0.01f);
			PlayerLoop.Frames(2);
			Assert.Equal(0f, drag.dragForce);

			// LevelLoaded must wake the sleeping cargo rigidbody.
			cargo.Sleep();
			LevelLoaded();
			Assert.False(cargo.IsSleeping());
			Assert.Same(backSensor, CameraSettingsManager.Instance.SelectCameraTarget(CameraTarget.SensorBack));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
