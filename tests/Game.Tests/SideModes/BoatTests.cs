/*
 * Tests for the boat side mode and for choosing a water surface by device speed. `Water` sets the
 * device performance class before it adds the water component, with a collider and two surface
 * objects. The first test loads a boat with Boat steering settings and checks the water trigger,
 * the surface chosen for a Fast device, the engine spume, the reverse and steering values handed
 * to the controller, and the scrolling wave texture. The theory checks which surface shows for a
 * start class and that a later class change swaps the surfaces.
 */
using ParkingGame.VehicleSettings;
using Performance;
using UnityEngine;
using Xunit;

namespace Game.Tests.SideModes
{
	public class BoatTests : SideModesTest
	{
		static WaterSurface Water(DevicePerformanceClass performance)
		{
			// The class is set before the component exists, so the surface check at start sees it.
			DevicePerformance.Instance.SetPerformanceClass(performance);
			return Add<WaterSurface>("Water", w =>
			{
				w.gameObject.AddComponent<BoxCollider>();
				w.lowWater = new GameObject("LowWater");
				w.hqWater = new GameObject("HqWater");
			});
		}

		[Fact]
		public void BoatLevelGivesTheBoatControllerItsReverseAndSteeringAndPutsTheEngineSpumeOnTheScrollingWater()
		{
			Scene();
			CameraRig<CarCameras>();
			WaterSurface water = Water(DevicePerformanceClass.Fast);
			NORMENO.WaterScript waves = Add<NORMENO.WaterScript>("Waves", w => w.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Water")));
			VehicleSteeringSettings steering = VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings;
			steering.SteeringSetup = SteeringSetupName.Boat;
			steering.ManualReverse = true;
			// These settings and the `steerSensivity` of 2 below are the inputs for the steering
			// bounds checked after load.
			steering.SteerTimeDeviation = 0.5f;
			Boat boat = Vehicle<Boat>(Vector3.zero, b => b.GetComponent<BoatController>().steerSensivity = 2f, typeof(BoatController), typeof(Drivetrain));
			WaterSplashCreator engine = Add<WaterSplashCreator>("Engine", e => e.transform.localPosition = new Vector3(0f, -0.5f, -2f), boat.transform);

			// One frame for the scene's starts, then the vehicle-loaded step, then ten frames for
			// the water texture to scroll.
			PlayerLoop.Frame();
			Step("OnVehicleLoaded");
			PlayerLoop.Frames(10);

			Assert.True(water.GetComponent<Collider>().isTrigger);
			Assert.True(water.hqWater.activeSelf);
			Assert.False(water.lowWater.activeSelf);
			Transform spume = BoatController.Instance.engineSpume;
			Assert.Same(engine.transform, spume.parent);
			Assert.Equal(engine.transform.position, spume.position);
			// `autoReverse` is expected on, with `ManualReverse` set true above.
			Assert.True(boat.GetComponent<BoatController>().autoReverse);
			Assert.Equal(new[] { 3f, 1f }, new[] { PlayerInput.minSteerSensitivity, PlayerInput.maxSteerSensitivity });
			Vector2 scrolled = waves.GetComponent<Renderer>().sharedMaterial.mainTextureOffset;
			// The texture offset must have moved positive in x and negative in y.
			Assert.True(scrolled.x > 0f && scrolled.y < 0f);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(DevicePerformanceClass.Fast, DevicePerformanceClass.Medium_Slow)]
		[InlineData(DevicePerformanceClass.None, DevicePerformanceClass.Fast)]
		public void WaterShowsTheLowQualitySurfaceOnSlowDevicesAndFollowsAPerformanceChange(DevicePerformanceClass start, DevicePerformanceClass changed)
		{
			WaterSurface water = Water(start);
			PlayerLoop.Frame();
			// Any class other than `Fast` counts as slow, `None` included.
			bool slow = start != DevicePerformanceClass.Fast;
			Assert.Equal(new[] { slow, !slow }, new[] { water.lowWater.activeSelf, water.hqWater.activeSelf });

			DevicePerformance.Instance.SetPerformanceClass(changed);

			// The swap is checked without running a frame: `Fast` to `Medium_Slow` turns the low
			// surface on, and `None` to `Fast` turns the high-quality one on.
			Assert.Equal(new[] { !slow, slow }, new[] { water.lowWater.activeSelf, water.hqWater.activeSelf });
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
