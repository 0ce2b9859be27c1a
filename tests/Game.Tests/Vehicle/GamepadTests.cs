/*
 * Checks that a connected game pad feeds steering, throttle and the menu key, and that it switches
 * the pad-only and touch-only elements. It also checks that the menu highlight frame follows the
 * open menu. Each test builds its scene from bare objects, advances it with PlayerLoop and asserts
 * on the PlayerInput, InputManager and MenuManager singletons. Pad connection is driven only by
 * Plug, through Input.JoystickNames and a timed run.
 */
using ControllerMenuSupport;
using InputManagement;
using UnityEngine;
using Xunit;

namespace Game.Tests.VehicleControls
{
	public class GamepadTests : VehicleTest
	{
		/// <summary>
		/// Builds the element inactive so stateWithPadConnected is set before the component wakes.
		/// True is expected to show the object while a pad is connected, and false while none is.
		/// </summary>
		static ShowElementWithPadConnected ShownWithPad(string name, bool withPad)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			ShowElementWithPadConnected show = go.AddComponent<ShowElementWithPadConnected>();
			show.stateWithPadConnected = withPad;
			go.SetActive(true);
			return show;
		}

		/// <summary>
		/// Replaces the reported joystick list and runs 1.1 seconds of game time. The connection
		/// asserts after each call expect the change to have been picked up by then. With no
		/// arguments it reports no joysticks, which unplugs the pad.
		/// </summary>
		static void Plug(params string[] joysticks)
		{
			Input.JoystickNames = joysticks;
			PlayerLoop.Seconds(1.1f);
		}

		[Fact]
		public void PadConnectsFeedsSteerThrottleAndMenuKeyAndDisconnects()
		{
			GuiCamera();
			MenuManager.Instance.GoBack(false);
			MenuWindow pause = Window("PauseMenu");
			new GameObject("PadInput", typeof(PadInput));
			new GameObject("MenuKey", typeof(ControllerMenuButtonWrapper));
			new GameObject("Steer", typeof(ControllerSteer));
			new GameObject("Throttle", typeof(ControllerThrottle));
			ShowElementWithPadConnected padHint = ShownWithPad("PadHint", true);
			ShowElementWithPadConnected touchControls = ShownWithPad("TouchControls", false);
			int connected = 0, disconnected = 0;
			InputManager.DeviceConnected += d => connected++;
			InputManager.DeviceDisconnected += d => disconnected++;
			PlayerLoop.Frames(2);
			Assert.Null(InputManager.ActiveDevice);
			Assert.False(padHint.gameObject.activeSelf);
			Assert.True(touchControls.gameObject.activeSelf);

			// An empty name next to one pad: only one device is expected, so the empty entry does
			// not count as a pad.
			Plug("", "MOGA Pro Controller");
			Assert.Equal(1, connected);
			Assert.Equal(1, InputManager.ConnectedDevices.Count);
			Assert.NotNull(InputManager.ActiveDevice);
			Assert.True(padHint.gameObject.activeSelf);
			Assert.False(touchControls.gameObject.activeSelf);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

			// Axis 1 feeds steer and axis 12 feeds throttle, and both values are expected back
			// unchanged to three decimals.
			Input.SetAxis("joystickAxis1", -0.6f);
			Input.SetAxis("joystickAxis12", 0.7f);
			PlayerLoop.Frames(2);
			Assert.Equal(-0.6f, PlayerInput.Instance.Steer, 3);
			Assert.Equal(0.7f, PlayerInput.Instance.Throttle, 3);

			// With both axes back at zero, the right arrow and button 0 are expected to give full
			// steer and full throttle.
			Input.SetAxis("joystickAxis1", 0f);
			Input.SetAxis("joystickAxis12", 0f);
			Input.PressKey(KeyCode.RightArrow);
			Input.PressKey(KeyCode.JoystickButton0);
			PlayerLoop.Frames(2);
			Assert.Equal(1f, PlayerInput.Instance.Steer);
			Assert.Equal(1f, PlayerInput.Instance.Throttle);

			// Button 10 opens the pause menu. It is released for a frame so that the second press
			// counts as a new press, which closes the menu again.
			Input.PressKey(KeyCode.JoystickButton10);
			PlayerLoop.Frames(2);
			Assert.Same(pause, MenuManager.Instance.CurrentMenu);
			Input.ReleaseKey(KeyCode.JoystickButton10);
			PlayerLoop.Frame();
			Input.PressKey(KeyCode.JoystickButton10);
			PlayerLoop.Frames(2);
			Assert.Null(MenuManager.Instance.CurrentMenu);

			// Unplugging is expected to undo every connect effect, including the sleep timeout
			// returning to the system setting.
			Plug();
			Assert.Equal(1, disconnected);
			Assert.Empty(InputManager.ConnectedDevices);
			Assert.Null(InputManager.ActiveDevice);
			Assert.False(padHint.gameObject.activeSelf);
			Assert.True(touchControls.gameObject.activeSelf);
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void HighlightFollowsTheMenuAndSettlesOnTheButtonBounds()
		{
			GuiCamera();
			MenuManager.Instance.GoBack(false);
			MenuWindow settings = Window("Settings");
			// The highlight frame is built inactive so that addScaleFactor is set before the
			// controller wakes.
			GameObject frame = new GameObject("Highlight");
			frame.SetActive(false);
			frame.AddComponent<exSpriteBorder>();
			ButtonHighlightController highlight = frame.AddComponent<ButtonHighlightController>();
			highlight.addScaleFactor = 10f;
			frame.SetActive(true);
			PlayerLoop.Frame();

			MenuManager.Instance.OpenMenu("Settings", false);
			PlayerLoop.Frame();
			Assert.True(frame.activeSelf);

			// A 1 by 0.4 box at (1, 2). The expected size fits 100 per unit plus addScaleFactor: 1
			// × 100 + 10 = 110 and 0.4 × 100 + 10 = 50. The frame sits at the box centre with z
			// -0.5, and the controller is expected to disable itself once settled.
			highlight.UpdateHighlight(new Bounds(new Vector3(1f, 2f, 0f), new Vector3(1f, 0.4f, 0f)));
			PlayerLoop.Seconds(0.5f);
			exSpriteBorder border = frame.GetComponent<exSpriteBorder>();
			Assert.Equal(new Vector3(1f, 2f, -0.5f), frame.transform.position);
			Assert.Equal(110f, border.width, 3);
			Assert.Equal(50f, border.height, 3);
			Assert.False(highlight.enabled);

			MenuManager.Instance.CloseMenu(settings, false);
			PlayerLoop.Frame();
			Assert.False(frame.activeSelf);
		}

		[Fact]
		public void OpenedMenuFramesItsDefaultButtonAndAnUnconfiguredMenuHidesTheFrame()
		{
			GuiCamera();
			MenuManager.Instance.GoBack(false);
			ControllerMenuSupportAgent.Init();
			new GameObject("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioManager));
			MenuWindow pause = Window("PauseMenu"), settings = Window("Settings");
			Window("Loading");
			// ResumeButton is a default 1-unit box at the pause menu's origin, so the frame is
			// expected at (0, 0, -0.5) with width 100. BackButton at (2, -3) with a 1 by 0.4 box
			// gives 100 by 40.
			new GameObject("ResumeButton", typeof(BoxCollider)).transform.parent = pause.transform;
			GameObject back = new GameObject("BackButton");
			back.transform.parent = settings.transform;
			back.transform.localPosition = new Vector3(2f, -3f, 0f);
			back.AddComponent<BoxCollider>().size = new Vector3(1f, 0.4f, 0f);
			GameObject frame = new GameObject("Highlight");
			frame.SetActive(false);
			frame.AddComponent<exSpriteBorder>();
			frame.AddComponent<ButtonHighlightController>();
			frame.SetActive(true);
			PlayerLoop.Frame();
			exSpriteBorder border = frame.GetComponent<exSpriteBorder>();

			MenuManager.Instance.OpenMenu("PauseMenu", false);
			PlayerLoop.Seconds(0.5f);
			Assert.Equal(new Vector3(0f, 0f, -0.5f), frame.transform.position);
			Assert.Equal(100f, border.width, 3);

			MenuManager.Instance.OpenMenu("Settings", false);
			PlayerLoop.Seconds(0.5f);
			Assert.Equal(new Vector3(2f, -3f, -0.5f), frame.transform.position);
			Assert.Equal(100f, border.width, 3);
			Assert.Equal(40f, border.height, 3);

			// Loading has no button under it, and opening it is expected to hide the frame without
			// throwing.
			MenuManager.Instance.OpenMenu("Loading", false);
			PlayerLoop.Frame();
			Assert.False(frame.activeSelf);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
