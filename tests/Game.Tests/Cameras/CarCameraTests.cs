/*
 * Drives the car camera rig through scripted scenes built from the base class's helpers: a game
 * scene, preset or control buttons and a car. Every test advances one frame before LoadVehicle,
 * then taps, drags or lets time pass through PlayerLoop. The assertions read state shared through
 * Cameras, CarCam and Cabin: the active camera type and preset, the orbit angles and distances,
 * the follow target and where the cabin rig sits. Several tests finish by asserting that
 * PlayerLoop.Exceptions is empty, so an error thrown inside a frame also fails the test.
 */
using System.Collections.Generic;
using ParkingGame.Cameras;
using UnityEngine;
using Xunit;
using CameraType = ParkingGame.Cameras.CameraType;

namespace Game.Tests.Cameras
{
	public class CarCameraTests : CamerasTest
	{
		[Fact]
		public void VehicleLoadAppliesTheVehiclePresetsAndTheOrbitCameraFollowsTheCar()
		{
			GuiCamera();
			GameScene();
			// The Back button is never tapped, yet the asserts after the load find Back selected.
			PresetButton(RelativeCameraPosition.Back, -2f);
			GameObject front = PresetButton(RelativeCameraPosition.Front, 0f);
			Car car = MakeCar(new Vector3(10f, 0f, 5f));
			Transform center = car.transform.Find("SensorCenter");
			PlayerLoop.Frame();

			LoadVehicle();
			PlayerLoop.Frame();

			// Back preset after the load: yaw 0, distance 9, pitch 18 and a far limit of 20, with
			// the orbit camera on and the cabin camera off.
			Assert.Equal(CameraType.Outside, Cameras.CurrentCamType);
			Assert.Equal(RelativeCameraPosition.Back, Cameras.CurrentCameraPosition);
			Assert.True(CarCam.camera.enabled);
			Assert.False(Cameras.CabCamera.enabled);
			Assert.Equal(new[] { 0f, 9f, 18f, 20f }, new[] { CarCam.yawAngle, CarCam.distance, CarCam.pitchAngle, CarCam.distanceMax });
			Assert.Same(center, CarCam.target);
			// The near limit is expected at √5 + 0.5 ≈ 2.736.
			Near(Mathf.Sqrt(5f) + 0.5f, CarCam.distanceMin);
			// Orbit placement: the offset (0, 0, −9) is rotated by pitch 18° and yaw 0° and added
			// to SensorCenter, which puts the camera 9 units behind the target and above it; 0.05
			// is the allowed error.
			Near(center.position + Quaternion.Euler(18f, 0f, 0f) * new Vector3(0f, 0f, -9f), CarCam.transform.position, 0.05f);

			// The cabin rig rides in the car, its camera and mirrors placed from the vehicle's settings.
			Assert.Same(car.transform, Cabin.transform.parent);
			Near(new Vector3(-0.35f, 1.2f, 0.1f), Cabin.cabCam.localPosition);
			Near(new Vector3(-1f, 1.1f, 0.9f), Cabin.mirrorCameras.leftMirror.transform.localPosition);
			Near(new Vector3(1f, 1.1f, 0.9f), Cabin.mirrorCameras.rightMirror.transform.localPosition);
			Assert.True(Cabin.mirrorCameras.middleMirror.enabled);

			Tap(front);
			Assert.Equal(RelativeCameraPosition.Front, Cameras.CurrentCameraPosition);
			// Front is Back turned round, so yaw is 180.
			Assert.Equal(180f, CarCam.yawAngle);

			car.transform.position += new Vector3(0f, 0f, 10f);
			PlayerLoop.Seconds(4f);
			// After the car moves 10 units along z and 4 seconds pass, the camera must hold the
			// same offset around the moved center, now turned by yaw 180.
			Near(center.position + Quaternion.Euler(18f, 180f, 0f) * new Vector3(0f, 0f, -9f), CarCam.transform.position, 0.1f);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void ToggleViewStepsThroughPresetsIntoTheCabinAndCabinElementsFollow()
		{
			GuiCamera();
			GameScene();
			Control("FreeMove", 0f, typeof(CameraFreeMove)).SetActive(true);
			GameObject toggle = Control("Toggle", 3f, typeof(Button));
			ToggleView view = toggle.AddComponent<ToggleView>();
			// The load starts on the first view. Each tap moves to the next view, and the fourth
			// tap wraps back to the first.
			view.views = new List<ToggleView.ViewType>
			{
				new ToggleView.ViewType(CameraType.Outside, RelativeCameraPosition.Back),
				new ToggleView.ViewType(CameraType.Outside, RelativeCameraPosition.Center),
				new ToggleView.ViewType(CameraType.Outside, RelativeCameraPosition.Bonnet),
				new ToggleView.ViewType(CameraType.Cabin, RelativeCameraPosition.Back)
			};
			toggle.SetActive(true);
			List<CameraType> toggled = new List<CameraType>();
			view.OnToggled += toggled.Add;
			// The dashboard is hidden in the cabin, the wiper button is disabled there, and the
			// mirror is active only in cab view; all three are checked through activeSelf.
			GameObject dashboard = new GameObject("Dashboard", typeof(HideElementInCabin));
			GameObject wipers = new GameObject("WiperButton", typeof(DisableInCabin));
			GameObject mirror = new GameObject("Mirror", typeof(EnableInCabView));
			Car car = MakeCar(Vector3.zero);
			GameObject wheel = new GameObject("SteeringWheel");
			wheel.transform.SetParent(car.transform, false);
			wheel.AddComponent<CabinWheel>();
			PlayerLoop.Frame();
			LoadVehicle();
			Assert.False(mirror.activeSelf);

			Tap(toggle);
			// First tap, Center preset: yaw 0, distance 16 and pitch 85, looking almost straight
			// down.
			Assert.Equal(new[] { 0f, 16f, 85f }, new[] { CarCam.yawAngle, CarCam.distance, CarCam.pitchAngle });
			Tap(toggle);
			// Second tap, Bonnet: the camera retargets to the car's SensorBonnet child.
			Assert.Same(car.transform.Find("SensorBonnet"), CarCam.target);
			Assert.True(dashboard.activeSelf);

			// The third tap enters the cabin. The cab camera replaces the orbit camera and all
			// three cabin-aware elements flip.
			Tap(toggle);
			Assert.Equal(CameraType.Cabin, Cameras.CurrentCamType);
			Assert.True(Cameras.CabCamera.enabled);
			Assert.False(CarCam.camera.enabled);
			Assert.False(dashboard.activeSelf);
			Assert.False(wipers.activeSelf);
			Assert.True(mirror.activeSelf);

			// Steering is set by hand with the controller disabled. After 3 seconds the wheel's
			// local z reads 270, which is −90° as localEulerAngles reports it in the range 0–360.
			car.GetComponent<CarController>().enabled = false;
			car.GetComponent<CarController>().steering = 0.5f;
			PlayerLoop.Seconds(3f);
			Near(270f, wheel.transform.localEulerAngles.z, 1f);

			Tap(toggle);
			// OnToggled fires once per tap. Center, Bonnet, Cabin and the wrap to Back give
			// Outside, Outside, Cabin, Outside.
			Assert.Equal(new[] { CameraType.Outside, CameraType.Outside, CameraType.Cabin, CameraType.Outside }, toggled);
			Assert.Equal(RelativeCameraPosition.Back, Cameras.CurrentCameraPosition);
			Assert.True(dashboard.activeSelf);
			Assert.True(wipers.activeSelf);
			Assert.False(mirror.activeSelf);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void FreeMoveDragOrbitsTheCarAndInCabinPansUntilReleased()
		{
			GuiCamera();
			GameScene();
			GameObject surface = Control("FreeMove", 0f, typeof(CameraFreeMove));
			surface.transform.position = new Vector3(0f, 0f, 1f);
			// The drag surface sits at z = 1 with a 20 × 10 collider around the origin.
			surface.GetComponent<BoxCollider>().size = new Vector3(20f, 10f, 0f);
			surface.SetActive(true);
			PresetButton(RelativeCameraPosition.Back, -6f);
			// This preset button carries the Cabin camera type and is used later to enter the
			// cabin.
			GameObject cabinButton = PresetButton(RelativeCameraPosition.Right, 6f, CameraType.Cabin);
			Car car = MakeCar(Vector3.zero);
			int moved = 0;
			PlayerLoop.Frame();
			CameraFreeMove.Instance.CameraMoved += () => moved++;
			LoadVehicle();

			Touch(Vector3.zero, TouchPhase.Began);
			Touch(new Vector3(1f, 0f, 0f), TouchPhase.Moved);
			Touch(new Vector3(1f, 0.5f, 0f), TouchPhase.Moved);
			Touch(new Vector3(1f, 0.5f, 0f), TouchPhase.Ended);

			// A drag switches to the Free preset but keeps SensorCenter as the target.
			Assert.Equal(RelativeCameraPosition.Free, Cameras.CurrentCameraPosition);
			Assert.Same(car.transform.Find("SensorCenter"), CarCam.target);
			// Yaw turns 10/3° per unit of horizontal drag, and pitch falls at the same rate per
			// unit of vertical drag. So 1 unit gives a yaw of 10/3, and 0.5 unit takes pitch from
			// 18 to 18 − 5/3.
			Near(10f / 3f, CarCam.yawAngle);
			Near(18f - 5f / 3f, CarCam.pitchAngle);
			// The drag has two Moved steps, but CameraMoved is raised once for the whole gesture.
			Assert.Equal(1, moved);

			Tap(cabinButton);
			Assert.Equal(CameraType.Cabin, Cameras.CurrentCamType);
			Touch(Vector3.zero, TouchPhase.Began);
			Touch(new Vector3(1f, 0f, 0f), TouchPhase.Moved);
			// In the cabin, a 1-unit drag pans angleY by 1° while the finger is down.
			Near(1f, Cabin.angleY);
			Touch(new Vector3(1f, 0f, 0f), TouchPhase.Ended);
			// On release angleY returns to 0, and angleX reads 8.
			Near(0f, Cabin.angleY);
			Near(8f, Cabin.angleX);
		}

		[Fact]
		public void InvertingTheCamerasMirrorsTheViewAndSwapsTheSidePresets()
		{
			GuiCamera();
			GameScene();
			// InvertCamera sits on the orbit camera's object, so that camera's projection is the
			// one that flips.
			CarCam.gameObject.AddComponent<InvertCamera>();
			GameObject invert = Control("Invert", 3f, typeof(Button), typeof(InverseCameraCommand));
			invert.SetActive(true);
			MakeCar(Vector3.zero);
			int inverted = 0;
			// Kept in a local so the finally block can take it off the static OnInvert event;
			// otherwise the handler would carry into later tests.
			InverseCameraCommand.InvertAction onInvert = () => inverted++;
			InverseCameraCommand.OnInvert += onInvert;
			try
			{
				PlayerLoop.Frame();
				LoadVehicle();
				// m00 is the projection's horizontal scale, so flipping its sign mirrors the image
				// left to right.
				float m00 = CarCam.camera.projectionMatrix.m00;

				Tap(invert);
				Assert.Equal(-m00, CarCam.camera.projectionMatrix.m00);
				// Inversion also sets ReverseSteering on the player input, and the second tap
				// clears it.
				Assert.True(PlayerInput.Instance.ReverseSteering);
				Cameras.SetCameraPosition(RelativeCameraPosition.Left);
				// While inverted, asking for Left yields Right with yaw 90.
				Assert.Equal(RelativeCameraPosition.Right, Cameras.CurrentCameraPosition);
				Assert.Equal(90f, CarCam.yawAngle);

				Tap(invert);
				Assert.Equal(m00, CarCam.camera.projectionMatrix.m00);
				Assert.False(PlayerInput.Instance.ReverseSteering);
				// OnInvert is raised on both taps, not only when inversion turns on.
				Assert.Equal(2, inverted);
			}
			finally
			{
				InverseCameraCommand.OnInvert -= onInvert;
			}
		}

		[Fact]
		public void CameraTargetCanBeMovedDetachedAndReconnected()
		{
			GuiCamera();
			GameScene();
			new GameObject("ApplicationInitializer", typeof(ApplicationInitialization));
			GameObject recorder = new GameObject("GameStateRecorder", typeof(ParkingGame.GameStateRecorder));
			PlayerLoop.Frame();
			Assert.True(ApplicationInitialization.IsInitialized);
			GameObject up = Control("Up", -3f, typeof(Button));
			up.AddComponent<MoveCameraTargetCommand>().ButtonAxis = CameraDirectionAxis.Plus_Y_Axis;
			up.SetActive(true);
			GameObject detach = Control("Detach", 3f, typeof(Button), typeof(DisconnectCameraTargetCommand));
			detach.SetActive(true);
			Car car = MakeCar(Vector3.zero);
			Transform center = car.transform.Find("SensorCenter");
			PlayerLoop.Frame();
			LoadVehicle();

			Touch(up.transform.position, TouchPhase.Began);
			PlayerLoop.Frames(9);
			Touch(up.transform.position, TouchPhase.Ended);
			// Holding Up raises SensorCenter's local y from 0.8 by 0.05 per step. Ten steps give
			// 1.3, and the 0.06 tolerance allows one step more or less.
			Near(0.8f + 10 * 0.05f, center.localPosition.y, 0.06f);

			Tap(detach);
			// Detaching swaps the camera's target for another transform and puts Cameras in the
			// locked state.
			Assert.NotSame(center, CarCam.target);
			Assert.True(Cameras.isInLockedState);
			Vector3 held = CarCam.target.position;
			car.transform.position += new Vector3(5f, 0f, 0f);
			PlayerLoop.Frame();
			// The detached target keeps its position while the car moves 5 units.
			Assert.Equal(held, CarCam.target.position);

			Tap(detach);
			// A second tap reattaches SensorCenter and clears the lock.
			Assert.Same(center, CarCam.target);
			Assert.False(Cameras.isInLockedState);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void RotateAsCameraCopiesAndSmartRotateEasesOnlyPastItsThreshold()
		{
			GameScene();
			PresetButton(RelativeCameraPosition.Back, 0f);
			GameObject arrow = new GameObject("Arrow", typeof(SmartRotateToCamera));
			GameObject compass = new GameObject("Compass", typeof(RotateAsCamera));
			MakeCar(Vector3.zero);
			PlayerLoop.Frame();
			LoadVehicle();
			PlayerLoop.Frame();
			Quaternion start = arrow.transform.rotation;

			// Yaw 5 is under SmartRotateToCamera's threshold. After 3 seconds the arrow is
			// unchanged, while the RotateAsCamera compass faces along the camera.
			CarCam.yawAngle = 5f;
			PlayerLoop.Seconds(3f);
			Near(CarCam.transform.forward, compass.transform.forward);
			Assert.Equal(start, arrow.transform.rotation);

			// Yaw 60 passes the threshold, and within 5 seconds the arrow eases to within 5° of
			// the camera.
			CarCam.yawAngle = 60f;
			PlayerLoop.Seconds(5f);
			Assert.InRange(Vector3.Angle(arrow.transform.forward, CarCam.transform.forward), 0f, 5f);
		}

		[Fact]
		public void CamerasAreOffWhileTheGameIsFinishedAndBackOnTheNextLevel()
		{
			GameScene();
			GameObject camera = new GameObject("HudCamera", typeof(Camera), typeof(DisableCameraWhenFinished));
			Car car = MakeCar(Vector3.zero);
			PlayerLoop.Frame();
			LoadVehicle();

			// GameFinished turns the camera off and unparents the cabin rig from the car;
			// LevelLoaded turns the camera back on.
			Raise("GameFinished");
			Assert.False(camera.GetComponent<Camera>().enabled);
			Assert.Null(Cabin.transform.parent);
			LevelLoaded();
			Assert.True(camera.GetComponent<Camera>().enabled);
		}
	}
}
