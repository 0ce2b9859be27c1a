/*
 * Tests of the level rewind. A recorder records play, freezes time when a rewind starts, and lets
 * a slider or direct `SetTime` calls move the level to an earlier recorded moment. When the rewind
 * stops, recording resumes from that moment. The first test drives the whole path through
 * on-screen controls and checks the time scale, the menu and HUD, and the vehicle's restored
 * position and velocity. The other tests cover the limited rewind window, a crash rewind that
 * first passes through a forced state, and GUI tweens and sprite fades that follow the recorder
 * state.
 */
using System.Collections.Generic;
using ParkingGame;
using ParkingGame.Cameras;
using UnityEngine;
using Xunit;
using CameraType = ParkingGame.Cameras.CameraType;
using RecorderState = ParkingGame.GameStateRecorder.RecorderState;

namespace Game.Tests.Rewind
{
	public class RewindTests : RewindTest
	{
		[Fact]
		public void RewindButtonSliderAndPlayButtonTakeTheLevelBackToTheChosenMomentAndPlayOnFromThere()
		{
			Scene();
			MenuWindow menu = Window("TimeRewind");
			Add<RewindMenuController>("RewindMenu");
			GameObject hud = new GameObject("RewindHud", typeof(ShowElementWithGameRecorderState));
			// The HUD is meant to be visible only in the `Rewinding` state: it is expected hidden
			// after load and shown once the rewind button is tapped.
			hud.GetComponent<ShowElementWithGameRecorderState>().stateEnabled = RecorderState.Rewinding;
			GameObject rewind = Control("Rewind", -3f, typeof(Button), typeof(StartRewindCommand));
			rewind.SetActive(true);
			GameObject freeMove = Control("FreeMove", 0f, typeof(CameraFreeMove));
			freeMove.transform.position = new Vector3(0f, 3f, -1f);
			freeMove.SetActive(true);
			GameObject view = Control("View", -4f, typeof(Button), typeof(ToggleView));
			// Two outside views, back first; after Play the camera is expected at `Back`, the
			// first entry.
			view.GetComponent<ToggleView>().views = new List<ToggleView.ViewType> { new ToggleView.ViewType(CameraType.Outside, RelativeCameraPosition.Back), new ToggleView.ViewType(CameraType.Outside, RelativeCameraPosition.Front) };
			view.SetActive(true);
			GameObject play = Control("Play", 3f, typeof(Button), typeof(StopRewindCommand));
			// Play is linked to this view toggle, and the assertion after tapping Play checks the
			// camera view it leaves behind.
			play.GetComponent<StopRewindCommand>().toggleViewInstance = view.GetComponent<ToggleView>();
			play.SetActive(true);
			GameObject slider = Control("Slider", 0f, typeof(BoundsObject), typeof(DragSlider), typeof(GameRewindSliderBinding));
			slider.transform.position = new Vector3(0f, -3f, -1f);
			// A box 4 wide centred on x = 0, so the slider spans x = -2 to 2; the drag below
			// starts at 1.9, on the handle at value 1.
			slider.GetComponent<BoxCollider>().size = new Vector3(4f, 1f, 0f);
			slider.GetComponent<BoundsObject>().boundsMode = BoundsObject.BoundsCalculation.MainCollider;
			slider.GetComponent<ObserverCollider>().cancelOnExitCollider = false;
			slider.GetComponent<DragSlider>().sliderHandle = Child(slider, "Handle").transform;
			slider.GetComponent<DragSlider>().currentValueBar = Child(slider, "Bar").transform;
			slider.SetActive(true);
			// Every time the recorder reports through `TimeSet` is kept, so the last entry can be
			// compared with the level's elapsed time after the drag.
			List<float> timesSet = new List<float>();
			Recorder.TimeSet += timesSet.Add;

			LoadAndStart();
			Assert.Equal(RecorderState.Recording, Recorder.State);
			Assert.False(hud.activeSelf);
			Vector3 start = Game.Vehicle.transform.position;
			float t0 = Game.ElapsedTime;
			// Four seconds at 2 units per second along z, so the recording holds a straight 8-unit
			// run that later positions are computed from.
			Drive(4f, new Vector3(0f, 0f, 2f));

			Tap(rewind);
			Assert.Equal(RecorderState.Rewinding, Recorder.State);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(IsOpen(menu));
			Assert.True(hud.activeSelf);
			// A fresh rewind starts at the newest recorded moment, which is slider value 1.
			Assert.Equal(1f, slider.GetComponent<DragSlider>().Value);

			// Dragging the handle to the slider's middle sets the middle of the recording.
			Drag(new Vector3(1.9f, -3f, -1f), new Vector3(0f, -3f, -1f));
			// Dragging from 1.9 to 0 puts the handle in the middle of the -2 to 2 span, value 0.5.
			// The recording starts at 0, so the chosen time is 0 + 0.5 × (end − 0) = end / 2,
			// checked to two decimals.
			Assert.Equal(0f, Recorder.recordingStartTime);
			Assert.Equal(Recorder.recordingEndTime / 2f, Game.ElapsedTime, 2);
			Assert.Equal(Game.ElapsedTime, timesSet[timesSet.Count - 1]);
			// The run was at a constant 2 units/s from `t0`, so the expected point is `start` plus
			// 2 × the time driven; for example, 2 s in gives 4 units along z.
			Vector3 middle = start + new Vector3(0f, 0f, 2f * (Game.ElapsedTime - t0));
			Near(middle, Game.Vehicle.transform.position);
			// Velocity is restored as well as position: 2 along z, as during the drive.
			Near(new Vector3(0f, 0f, 2f), Game.Vehicle.GetComponent<Rigidbody>().velocity);

			// Stopping puts the recorder back to `Recording` at normal time scale, closes the menu
			// and hides the HUD, without moving the vehicle from the chosen moment.
			Tap(play);
			Assert.Equal(RecorderState.Recording, Recorder.State);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(IsOpen(menu));
			Assert.False(hud.activeSelf);
			Assert.Equal(RelativeCameraPosition.Back, CameraSettingsManager.Instance.CurrentCameraPosition);
			Near(middle, Game.Vehicle.transform.position);

			// Play goes on from there and the recording follows the new course.
			float resumed = Game.ElapsedTime;
			// The new course is 1 s at 2 units/s along x. Rewinding to half a second after
			// resuming must show the vehicle 0.5 × 2 = 1 unit along x from `middle`, so the
			// recording past the resume point holds the new course.
			Drive(1f, new Vector3(2f, 0f, 0f));
			Tap(rewind);
			Recorder.SetTime(resumed + 0.5f);
			Near(middle + new Vector3(1f, 0f, 0f), Game.Vehicle.transform.position, 0.1f);
			// No exception may have been collected while the frames ran.
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(5f, 0f)]
		[InlineData(12f, 4f)]
		public void RewindReachesBackOverTheLastBufferSecondsOnly(float played, float windowStart)
		{
			// With 8 passed to `Scene`, the cases expect the reachable window to start at max(0,
			// played − 8): 5 s played gives 0, 12 s played gives 4.
			Scene(8f);
			LoadAndStart();
			Vector3 start = Game.Vehicle.transform.position;
			float t0 = Game.ElapsedTime;
			Drive(played, new Vector3(0f, 0f, 1f));

			Recorder.StartRewind();
			Assert.Equal(windowStart, Recorder.recordingStartTime, 1);
			// A time before the window is held at the window's start.
			Recorder.SetTime(0f);
			Assert.Equal(Recorder.recordingStartTime, Game.ElapsedTime);
			Recorder.SetTime(windowStart + 1f);
			// The vehicle moved 1 unit/s along z from `t0`, so at `windowStart` + 1 it is that
			// many seconds' worth of units from `start`.
			Near(start + new Vector3(0f, 0f, windowStart + 1f - t0), Game.Vehicle.transform.position);
		}

		[Fact]
		public void ACrashRewindIsForcedBackToJustBeforeTheCrashOnceAndBulletTimeEasesPlayIn()
		{
			Scene();
			LoadAndStart();
			Vector3 start = Game.Vehicle.transform.position;
			float t0 = Game.ElapsedTime;
			Drive(3f, new Vector3(0f, 0f, 2f));
			float crash = Game.ElapsedTime;
			List<RecorderState> states = new List<RecorderState>();
			// Every state the recorder reports from here on is collected in order.
			Recorder.StateChanged += states.Add;

			// The recording's end is limited to `forcedTimeRewind` seconds before the crash. The
			// rewind must then pass through `ForcingRewind` before reaching `Rewinding`, within
			// 120 frames.
			Recorder.SetTimeEndLimit(crash - Recorder.forcedTimeRewind);
			Recorder.StartRewind();
			Assert.True(PlayerLoop.Until(() => Recorder.State == RecorderState.Rewinding, 120));
			Assert.Equal(new[] { RecorderState.ForcingRewind, RecorderState.Rewinding }, states);
			// The rewind ends at the limit, and the level is placed there, to four decimals, on
			// the same straight 2 units/s course.
			Assert.Equal(crash - Recorder.forcedTimeRewind, Recorder.recordingEndTime, 4);
			Assert.Equal(Recorder.recordingEndTime, Game.ElapsedTime, 4);
			Near(start + new Vector3(0f, 0f, 2f * (Game.ElapsedTime - t0)), Game.Vehicle.transform.position);

			// A bullet-time stop resumes recording at once but leaves time slowed below 0.2;
			// within 200 frames the time scale is back to 1.
			Recorder.StopRewind(GameStateRecorder.StopRewindMethod.BulletTime);
			Assert.Equal(RecorderState.Recording, Recorder.State);
			Assert.True(Time.timeScale < 0.2f);
			PlayerLoop.Frames(200);
			Assert.Equal(1f, Time.timeScale);
			Drive(1f, new Vector3(0f, 0f, 2f));
			// A second rewind after more driving goes straight to `Rewinding`, and its end is the
			// current time, so the end limit no longer applies.
			Recorder.StartRewind();
			Assert.Equal(RecorderState.Rewinding, Recorder.State);
			Assert.Equal(Game.ElapsedTime, Recorder.recordingEndTime);
		}

		/// <summary>A GUI element at y with one tween (real time, 0.3 s) whose data the setup fills.</summary>
		static GameObjectAnimation Tween(string name, float y, AnimationData.AnimationType type, System.Action<AnimationData> setup)
		{
			GameObject go = new GameObject(name);
			// The object is kept inactive while its component is configured; Unity runs `Awake`
			// and `OnEnable` only when it is activated.
			go.SetActive(false);
			go.transform.position = new Vector3(0f, y, 0f);
			GameObjectAnimation anim = go.AddComponent<GameObjectAnimation>();
			anim.sprites = new exSprite[0];
			anim.spriteFonts = new exSpriteFont[0];
			anim.animationTime = 0.3f;
			anim.timeMode = AnimationContainers.TimeMode.RealTime;
			// One entry per animation type value 0 to 6, each stored at the index of its own
			// value, so `(int)type` finds the entry to mark used and to fill; this needs `type` to
			// be below 7.
			anim.animationData = new AnimationData[7];
			for (int i = 0; i < 7; i++) anim.animationData[i] = new AnimationData { animationType = (AnimationData.AnimationType)i };
			anim.animationData[(int)type].isUsed = true;
			setup(anim.animationData[(int)type]);
			return anim;
		}

		/// <summary>
		/// A move tween that starts at y = `from` and slides to y = `to`.
		/// </summary>
		static GameObjectAnimation Slide(string name, float from, float to)
		{
			return Tween(name, from, AnimationData.AnimationType.Move, d =>
			{
				d.positionFrom = new Vector3(0f, from, 0f);
				d.positionTo = new Vector3(0f, to, 0f);
			});
		}

		[Fact]
		public void RewindPanelsSlideInAndOutWithTheRecorderAndSpritesFadeWhileRewinding()
		{
			Scene();
			GameObjectAnimation panel = Slide("RewindPanel", -6f, -3f);
			GameObjectAnimation playButton = Slide("PlayButton", -6f, -2f);
			panel.gameObject.AddComponent<RewindPanelAnimationController>().playButtonAnimation = playButton;
			GameObjectAnimation offer = Slide("RewindOffer", 6f, 3f);
			offer.gameObject.AddComponent<RewindOnDemandAnimationController>().stateWithRewindOnDemand = true;
			GameObjectAnimation fader = Tween("Controls", 0f, AnimationData.AnimationType.exSpriteAlpha, d =>
			{
				d.alphaFrom = 1f;
				d.alphaTo = 0.25f;
			});
			exSprite sprite = Child(fader.gameObject, "Pedal", typeof(exSprite)).GetComponent<exSprite>();
			fader.gameObject.AddComponent<MakeSpriteTransparentWithGameRecorderState>().stateTransparent = RecorderState.Rewinding;
			// Every tween object is activated in one place, after all the components above are
			// set.
			foreach (GameObjectAnimation anim in new[] { panel, playButton, offer, fader }) anim.gameObject.SetActive(true);
			LoadAndStart();
			Drive(2f, new Vector3(0f, 0f, 1f));
			// Before any rewind, the play button is hidden and the panel sits at its start, -6.
			Assert.False(playButton.gameObject.activeSelf);
			Assert.Equal(-6f, panel.transform.position.y);

			// A crash offers the rewind: the offer slides in, and out again once the rewind starts.
			Recorder.RewindOnDemandActive = true;
			PlayerLoop.Seconds(0.5f);
			// The 0.3 s real-time tween has finished within 0.5 s, with the offer at its target,
			// 3.
			Assert.Equal(3f, offer.transform.position.y, 2);

			// Starting the rewind slides the offer back out to 6, brings the panel in to -3 and
			// fades the sprite to 0.25. The play button stays hidden until a time is chosen.
			Recorder.StartRewind();
			PlayerLoop.Frames(30);
			Assert.Equal(6f, offer.transform.position.y, 2);
			Assert.Equal(-3f, panel.transform.position.y, 2);
			Assert.Equal(0.25f, sprite.color.a, 2);
			Assert.False(playButton.gameObject.activeSelf);

			// Choosing a time shows the play button, which slides to -2.
			Recorder.SetTime(1f);
			PlayerLoop.Frames(30);
			Assert.True(playButton.gameObject.activeSelf);
			Assert.Equal(-2f, playButton.transform.position.y, 2);

			// A regular stop slides the panel out to -6, hides the play button and brings the
			// sprite back to full alpha.
			Recorder.StopRewind(GameStateRecorder.StopRewindMethod.Regular);
			PlayerLoop.Frames(30);
			Assert.Equal(-6f, panel.transform.position.y, 2);
			Assert.False(playButton.gameObject.activeSelf);
			Assert.Equal(1f, sprite.color.a, 2);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
