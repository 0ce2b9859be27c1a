/*
 * Tests camera behaviour driven by trigger zones and camera helpers, on the rig and car built by
 * CamerasTest. DrivingScene makes the game scene, a Back preset button and a car at the origin,
 * optionally with crash handling and an extra setup of the orbit camera. Zone<T> makes a trigger
 * box holding a component T. Tests enter and leave zones by sending OnTriggerEnter and
 * OnTriggerExit with the car's or the camera's collider instead of moving through them. The
 * defaults seen once a zone or obstacle stops applying are pitch -2 to 90, maximum distance 20 and
 * distance 9.
 */
using System.Collections.Generic;
using ParkingGame.Cameras;
using Performance;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cameras
{
	public class CameraZoneTests : CamerasTest
	{
		/// <summary>
		/// Set by DrivingScene. CarCollider reads it, so that property only works after
		/// DrivingScene has run.
		/// </summary>
		Car car;

		Collider CarCollider { get { return car.GetComponent<Collider>(); } }

		void DrivingScene(bool withCrashHandling = false, System.Action<GameObject> setupOrbit = null)
		{
			if (withCrashHandling)
			{
				Inactive("EndGameAnimation", typeof(BoxCollider), typeof(ObserverCollider), typeof(EndGameAnimation)).SetActive(true);
				new GameObject("CrashHandling", typeof(CrashHandling));
			}
			GameScene(setupOrbit);
			PresetButton(RelativeCameraPosition.Back, 0f);
			car = MakeCar(Vector3.zero);
		}

		static GameObject Zone<T>(string name, System.Action<T> setup = null) where T : Component
		{
			// The object is made inactive so that setup can set the component's fields before it
			// wakes. The box is a trigger so the zone reacts to the trigger messages the tests
			// send.
			GameObject go = Inactive(name, typeof(BoxCollider));
			go.GetComponent<BoxCollider>().isTrigger = true;
			T component = go.AddComponent<T>();
			setup?.Invoke(component);
			go.SetActive(true);
			return go;
		}

		[Fact]
		public void SettingsZoneLimitsTheCameraWhileTheCarIsInsideAndRestoresItOnLeaving()
		{
			DrivingScene();
			GameObject zone = Zone<CameraSettingsCollider>("LowCeiling", z => { z.pitchAngleMin = 5f; z.pitchAngleMax = 30f; z.distanceMax = 6f; });
			PlayerLoop.Frame();
			LoadVehicle();

			zone.SendMessage("OnTriggerEnter", CarCollider);
			PlayerLoop.Frame();
			// The zone's distanceMax of 6 also pulls the current distance down from the default 9
			// to 6.
			Assert.Equal(new[] { 5f, 30f, 6f, 6f }, new[] { CarCam.pitchAngleMin, CarCam.pitchAngleMax, CarCam.distanceMax, CarCam.distance });
			Assert.True(Cameras.BlockTopView);

			zone.SendMessage("OnTriggerExit", CarCollider);
			PlayerLoop.Frame();
			Assert.Equal(new[] { -2f, 90f, 20f, 9f }, new[] { CarCam.pitchAngleMin, CarCam.pitchAngleMax, CarCam.distanceMax, CarCam.distance });
			Assert.False(Cameras.BlockTopView);
		}

		/// <summary>
		/// The camera collider alone in the zone limits the camera only after it has stayed there a
		/// while. A 0.2 second stay leaves distanceMax at 20, and a 1 second stay gives the zone's
		/// 6. Either way the limit is gone one second after leaving.
		/// </summary>
		[Theory]
		[InlineData(0.2f, false)]
		[InlineData(1f, true)]
		public void CameraAloneInTheZoneCountsOnlyAfterHalfASecond(float stay, bool limited)
		{
			DrivingScene();
			GameObject zone = Zone<CameraSettingsCollider>("Tunnel", z => { z.pitchAngleMax = 30f; z.distanceMax = 6f; });
			GameObject camCollider = new GameObject("CameraCollider", typeof(SphereCollider));
			// This collider sits on the Camera layer, whereas the car is on the Vehicle layer.
			camCollider.layer = LayerMask.NameToLayer("Camera");
			PlayerLoop.Frame();
			LoadVehicle();

			zone.SendMessage("OnTriggerEnter", camCollider.GetComponent<Collider>());
			PlayerLoop.Seconds(stay);
			zone.SendMessage("OnTriggerExit", camCollider.GetComponent<Collider>());
			// If the limit was reached, it is still in place right after the exit and lifts during
			// the following second.
			Assert.Equal(limited ? 6f : 20f, CarCam.distanceMax);
			PlayerLoop.Seconds(1f);
			Assert.Equal(20f, CarCam.distanceMax);
		}

		[Fact]
		public void LowCameraZoneLowersThePitchAndRaisesItAgainOnLeaving()
		{
			DrivingScene(true);
			new GameObject("LowCameraTriggerManager", typeof(LowCameraTriggerManager));
			GameObject zone = Zone<LowCameraTrigger>("Garage", z => z.lowPitchAngle = 5);
			PlayerLoop.Frame();
			LoadVehicle();
			// A starting yaw of 30 shows that the zone also turns the camera back to about 0 while
			// it lowers the pitch.
			CarCam.yawAngle = 30f;

			zone.SendMessage("OnTriggerEnter", CarCollider);
			PlayerLoop.Seconds(6f);
			Assert.InRange(CarCam.pitchAngle, 5f, 5.5f);
			Assert.InRange(CarCam.yawAngle, 0f, 1f);

			zone.SendMessage("OnTriggerExit", CarCollider);
			PlayerLoop.Seconds(6f);
			Assert.InRange(CarCam.pitchAngle, 20f, 20.2f);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void ObstacleBehindTheCarPullsTheCameraInAndSeeThroughCarWhenVeryClose()
		{
			DevicePerformance.Instance.InitPerformance();
			DrivingScene(false, orbit =>
			{
				GameObject orbitCollider = new GameObject("CameraCollider", typeof(SphereCollider));
				orbitCollider.layer = LayerMask.NameToLayer("Camera");
				orbitCollider.transform.SetParent(orbit.transform, false);
				ObstaclesCheck check = orbit.AddComponent<ObstaclesCheck>();
				check.cameraColliders = new[] { orbitCollider };
				// Only the Default layer blocks the camera. The wall, made on the Default layer,
				// counts as an obstacle, and the car on the Vehicle layer does not.
				check.collisionLayerMask = 1 << LayerMask.NameToLayer("Default");
			});
			Material paint = car.GetComponentInChildren<MeshRenderer>().sharedMaterial;
			PlayerLoop.Frame();
			LoadVehicle();
			PlayerLoop.Frame();
			Assert.Equal(9f, CarCam.distance);

			GameObject wall = new GameObject("Wall", typeof(BoxCollider));
			wall.GetComponent<BoxCollider>().size = new Vector3(20f, 20f, 0.2f);
			// A 20 by 20 wall, 0.2 thick, 4 units behind the car's origin. The camera pulls in to
			// between 3.6 and 4.3, and distanceMax is pinned to that distance.
			wall.transform.position = new Vector3(0f, 0f, -4f);
			PlayerLoop.Seconds(1f);
			Assert.InRange(CarCam.distance, 3.6f, 4.3f);
			Assert.Equal(CarCam.distance, CarCam.distanceMax);
			Assert.Equal("Standard", paint.shader.name);

			// At 1.5 units the camera ends up under 2.5 away. That is close enough for the car's
			// paint to switch to a transparent shader at alpha 0.3.
			wall.transform.position = new Vector3(0f, 0f, -1.5f);
			PlayerLoop.Seconds(1f);
			Assert.InRange(CarCam.distance, 0f, 2.5f);
			Assert.Equal("Transparent/Diffuse", paint.shader.name);
			Assert.Equal(0.3f, paint.color.a, 3);

			// Disabling the wall restores distance 9, maximum 20, the Standard shader and the
			// original red.
			wall.SetActive(false);
			PlayerLoop.Seconds(1f);
			Assert.Equal(new[] { 9f, 20f }, new[] { CarCam.distance, CarCam.distanceMax });
			Assert.Equal("Standard", paint.shader.name);
			Assert.Equal(Color.red, paint.color);
		}

		[Fact]
		public void ActionCameraRunsSlowMotionUntilItsTimeOrTheOutTriggerEndsIt()
		{
			DrivingScene();
			// The camera is disabled while the object is inactive, so the action camera starts off
			// and the car camera is the one rendering.
			GameObject actionCam = Inactive("ActionCamera", typeof(Camera));
			actionCam.GetComponent<Camera>().enabled = false;
			actionCam.AddComponent<ActionCameraController>();
			actionCam.SetActive(true);
			// Both triggers carry the same component and differ only by name, In or Out.
			GameObject into = Inactive("Trials_ActionCamInTrigger", typeof(BoxCollider));
			into.AddComponent<ActionCameraTriggerController>().spawnedCameraPositionObjects = new List<GameObject>();
			GameObject marker = new GameObject("Marker");
			// The marker is placed in world space and then parented with worldPositionStays true,
			// so it keeps (4, 2, 6) under the trigger. Entering the trigger moves the action
			// camera there.
			marker.transform.position = new Vector3(4f, 2f, 6f);
			marker.transform.SetParent(into.transform, true);
			into.SetActive(true);
			GameObject outOf = Inactive("Trials_ActionCamOutTrigger", typeof(BoxCollider));
			outOf.AddComponent<ActionCameraTriggerController>().spawnedCameraPositionObjects = new List<GameObject>();
			outOf.SetActive(true);
			PlayerLoop.Frame();
			LoadVehicle();
			car.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 8f);
			PlayerLoop.Frames(3);

			into.SendMessage("OnTriggerEnter", CarCollider);
			Assert.True(actionCam.GetComponent<Camera>().enabled);
			Assert.False(CarCam.camera.enabled);
			Assert.Equal(0.8f, Time.timeScale);
			Assert.Equal(new Vector3(4f, 2f, 6f), actionCam.transform.position);
			// After 6.5 seconds with nothing else done, the action camera has ended on its own
			// time, and the car camera and normal time scale are back.
			PlayerLoop.Seconds(6.5f);
			Assert.False(actionCam.GetComponent<Camera>().enabled);
			Assert.True(CarCam.camera.enabled);
			Assert.Equal(1f, Time.timeScale);

			// Leaving and re-entering the in trigger starts the action camera again, and the out
			// trigger then ends it at once.
			into.SendMessage("OnTriggerExit", CarCollider);
			into.SendMessage("OnTriggerEnter", CarCollider);
			Assert.True(actionCam.GetComponent<Camera>().enabled);
			outOf.SendMessage("OnTriggerEnter", CarCollider);
			Assert.False(actionCam.GetComponent<Camera>().enabled);
			Assert.True(CarCam.camera.enabled);
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void CameraModeZonesFollowTheCarAndRestoreTheModeWhenTheLastIsLeft()
		{
			DrivingScene();
			// Two overlapping mode zones. The camera stays TargetRelative while either zone holds
			// the car, and returns to WorldRelative only when both are left.
			GameObject ramp = Zone<VehicleCameraModeTrigger>("Ramp");
			GameObject bridge = Zone<VehicleCameraModeTrigger>("Bridge");
			PlayerLoop.Frame();
			LoadVehicle();

			ramp.SendMessage("OnTriggerEnter", CarCollider);
			bridge.SendMessage("OnTriggerEnter", CarCollider);
			Assert.Equal(CarCameras.CameraMode.TargetRelative, CarCam.cameraMode);
			ramp.SendMessage("OnTriggerExit", CarCollider);
			Assert.Equal(CarCameras.CameraMode.TargetRelative, CarCam.cameraMode);
			bridge.SendMessage("OnTriggerExit", CarCollider);
			Assert.Equal(CarCameras.CameraMode.WorldRelative, CarCam.cameraMode);

			// The car is rolled 20 degrees about z. After 4 seconds in the ramp zone, the camera's
			// forward and up should match the car's rotation pitched 18 degrees about its own x
			// axis.
			car.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
			ramp.SendMessage("OnTriggerEnter", CarCollider);
			PlayerLoop.Seconds(4f);
			Quaternion expected = car.transform.rotation * Quaternion.Euler(18f, 0f, 0f);
			Near(expected * Vector3.forward, CarCam.transform.forward);
			Near(expected * Vector3.up, CarCam.transform.up);
		}

		[Fact]
		public void PrerenderCameraRendersOnceAndRemovesItself()
		{
			// go == null uses the engine's object comparison, which is true once the object has
			// been destroyed.
			GameObject go = new GameObject("Prerender", typeof(Camera));
			Camera camera = go.GetComponent<Camera>();
			go.AddComponent<PrerenderCamera>();
			PlayerLoop.Frame();
			Assert.Equal(1, camera.RenderCount);
			Assert.True(go == null);
		}
	}
}
