/*
 * Checks a level's camera intro. The shipped level01 data is loaded through LevelDataManager
 * before the vehicle, so the intro's start pose is already in place when LevelLoaded fires. The
 * test then follows the sweep to the Back preset, the short sweep back that GameStarted triggers,
 * and a later player drag that must be left alone.
 */
using System.Collections.Generic;
using ParkingGame.Cameras;
using ParkingGame.IntroCameraAnimation;
using ParkingGame.Levels;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cameras
{
	public class IntroTests : CamerasTest
	{
		[Fact]
		public void LevelIntroSweepsFromItsDataToTheDefaultCameraAndGameStartSweepsBackOnce()
		{
			GuiCamera();
			Inactive("EndGameAnimation", typeof(BoxCollider), typeof(ObserverCollider), typeof(EndGameAnimation)).SetActive(true);
			new GameObject("CrashHandling", typeof(CrashHandling));
			IntroCameraAnimations intro = null;
			// GameScene's second argument creates the intro component, captured here so its two
			// events can be subscribed.
			GameScene(null, () => intro = new GameObject("IntroCamera").AddComponent<IntroCameraAnimations>());
			PresetButton(RelativeCameraPosition.Back, 0f);
			GameObject surface = Control("FreeMove", 5f, typeof(CameraFreeMove));
			surface.SetActive(true);
			List<string> events = new List<string>();
			intro.IntroCameraAnimationStarted += () => events.Add("started");
			intro.IntroCameraAnimationFinished += () => events.Add("finished");

			// The shipped level01's load: its data names the intro, then the vehicle comes and the level is signalled loaded.
			GameSettings.Instance.loadedLevelSettings.LevelName = "level01";
			LevelDataManager.Instance.LoadLevel(LevelDataManager.Instance.GetLevelData("level01", GameMode.Template));
			Invoke("ResetStateParams");
			MakeCar(Vector3.zero);
			PlayerLoop.Frame();
			LoadVehicle();
			// Before LevelLoaded the camera already holds level01's intro pose: yaw 120, pitch 60,
			// distance 30.
			Assert.Equal(new[] { 120f, 60f, 30f }, new[] { CarCam.yawAngle, CarCam.pitchAngle, CarCam.distance });

			LevelLoaded();
			// LevelLoaded starts the sweep. One second in, yaw lies strictly between its ends, and
			// by three seconds the sweep has finished at the Back preset's values.
			Assert.Equal(new[] { "started" }, events);
			PlayerLoop.Seconds(1f);
			Assert.InRange(CarCam.yawAngle, 1f, 119f);
			PlayerLoop.Seconds(2f);
			Assert.Equal(new[] { "started", "finished" }, events);
			Assert.Equal(new[] { 0f, 18f, 9f, 20f }, new[] { CarCam.yawAngle, CarCam.pitchAngle, CarCam.distance, CarCam.distanceMax });
			Assert.Equal(RelativeCameraPosition.Back, Cameras.CurrentCameraPosition);

			CarCam.yawAngle = 70f;
			Raise("GameStarted");
			PlayerLoop.Seconds(1f);
			// GameStarted brings a moved yaw of 70 back to 0 within a second.
			Near(0f, CarCam.yawAngle);

			// Once the sweep back is over, the player's own drag stays where it was left.
			Touch(surface.transform.position, TouchPhase.Began);
			Touch(surface.transform.position + new Vector3(0.3f, 0f, 0f), TouchPhase.Moved);
			Touch(surface.transform.position + new Vector3(0.3f, 0f, 0f), TouchPhase.Ended);
			PlayerLoop.Frame();
			Assert.Equal(RelativeCameraPosition.Free, Cameras.CurrentCameraPosition);
			// A 0.3-unit drag gives 1° of yaw, and no sweep or intro event follows it.
			Near(1f, CarCam.yawAngle);
			Assert.Equal(new[] { "started", "finished" }, events);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
