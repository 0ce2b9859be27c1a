/*
 * Drives simulated touches and mouse clicks through the GUI camera. The checks cover button
 * presses and their scale animation, touches that miss, are blocked or leave the collider, and the
 * order of drag events. One test also checks an in-game button's pointer-down path. Positions are
 * given in world units and turned into screen points by the base class helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class TouchTests : UiTest
	{
		/// <summary>
		/// Counts how often the button's command is run, so a test can check that a press happened
		/// exactly once.
		/// </summary>
		class PressCommand : ButtonCommand
		{
			public int Presses;

			protected override void HandlePressed(Button button)
			{
				Presses++;
			}
		}

		[Fact]
		public void TapThroughGuiCameraPressesButtonWithItsAnimation()
		{
			GuiCamera();
			GameObject go = Touchable("Play", new Vector3(2f, 1f, 0f), new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(Button), typeof(PressCommand));
			// Scales from whatever the current scale is down to 0.8, over the 0.1-second animation
			// set below.
			AnimationData press = new AnimationData { animationType = AnimationData.AnimationType.Scale, scaleFromType = AnimationData.ScaleType.CurrentScale, scaleToType = AnimationData.ScaleType.LocalScale, scaleTo = new Vector3(0.8f, 0.8f, 1f) };
			Button button = go.GetComponent<Button>();
			button.buttonAnimationType = Button.ButtonAnimationType.UseGameObjectAnimation;
			button.gameObjectAnimation = Animation(go, 0.1f, press);
			go.SetActive(true);
			List<string> events = new List<string>();
			button.ButtonDown += b => events.Add("down");
			button.ButtonUp += b => events.Add("up");
			PlayerLoop.Frame();

			Touch(go.transform.position, TouchPhase.Began);
			// 0.2 seconds is longer than the 0.1-second animation, so the pressed scale has fully
			// settled.
			PlayerLoop.Seconds(0.2f);
			Assert.Equal(Button.ButtonState.Down, button.buttonState);
			Assert.Equal(new Vector3(0.8f, 0.8f, 1f), go.transform.localScale);

			Touch(go.transform.position, TouchPhase.Ended);
			PlayerLoop.Seconds(0.2f);
			Assert.Equal(new[] { "down", "up" }, events);
			Assert.Equal(Button.ButtonState.Up, button.buttonState);
			// After release the scale is back to one, so the press animation is undone on button
			// up.
			Assert.Equal(Vector3.one, go.transform.localScale);
			Assert.Equal(1, go.GetComponent<PressCommand>().Presses);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void TouchesMissingTheColliderOrBlockedOrLeavingItDoNotPress()
		{
			GuiCamera();
			GameObject go = Touchable("Play", Vector3.zero, new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(Button), typeof(PressCommand));
			go.SetActive(true);
			int cancels = 0;
			go.GetComponent<Button>().ButtonCancel += b => cancels++;
			PlayerLoop.Frame();

			// The collider is centred at 0 and is 2 wide, so x = 3 misses it.
			Tap(new Vector3(3f, 0f, 0f));
			// The block flag is static, so it is cleared straight after the one blocked tap,
			// before any later touch.
			DragObserver.BlockTouches = true;
			Tap(Vector3.zero);
			DragObserver.BlockTouches = false;
			// Dragging out to x = 4 leaves the collider; the test expects this to count as the
			// single cancel and not as a press.
			Drag(Vector3.zero, new Vector3(4f, 0f, 0f));

			Assert.Equal(0, go.GetComponent<PressCommand>().Presses);
			Assert.Equal(1, cancels);
			Tap(Vector3.zero);
			Assert.Equal(1, go.GetComponent<PressCommand>().Presses);

			// A mouse click on the same spot also counts as a press, bringing the total to two.
			Input.mousePosition = ScreenPoint(Vector3.zero);
			Input.SetMouseButton(0, true);
			PlayerLoop.Frame();
			Input.SetMouseButton(0, false);
			PlayerLoop.Frame();
			Assert.Equal(2, go.GetComponent<PressCommand>().Presses);
		}

		[Fact]
		public void DragReportsMovesInWorldUnitsAndExtendedColliderTurnsItIntoCancel()
		{
			GuiCamera();
			GameObject plain = Touchable("Plain", new Vector3(-3f, 0f, 0f), new Vector3(2f, 2f, 0f), typeof(ObserverCollider));
			GameObject extended = Touchable("Extended", new Vector3(3f, 0f, 0f), new Vector3(2f, 2f, 0f), typeof(ExtendedObserverCollider));
			plain.SetActive(true);
			extended.SetActive(true);
			ObserverCollider a = plain.GetComponent<ObserverCollider>();
			// With cancel-on-exit off, moves outside the collider are still reported rather than
			// cancelled.
			a.cancelOnExitCollider = false;
			List<string> seen = new List<string>();
			Vector3 moved = Vector3.zero;
			a.TouchDown += t => seen.Add("down");
			a.BeginMove += t => seen.Add("begin");
			a.Moving += t => moved += t.deltaWorldPosition;
			a.EndMove += t => seen.Add("end");
			a.TouchUp += t => seen.Add("up");
			ExtendedObserverCollider b = extended.GetComponent<ExtendedObserverCollider>();
			b.cancelOnExitCollider = false;
			List<string> seenB = new List<string>();
			b.TouchUp += t => seenB.Add("up");
			b.TouchCancel += t => seenB.Add("cancel");
			b.BeginMove += t => seenB.Add("begin");

			// Moves up 0.5 units in five steps; the summed per-step world deltas must come to 0.5.
			Drag(new Vector3(-3f, 0f, 0f), new Vector3(-3f, 0.5f, 0f));
			Drag(new Vector3(3f, 0f, 0f), new Vector3(3f, 0.5f, 0f));
			// The start point sums to (3, 0). The ten steps run out to x = 9, well past the
			// extended collider. The 0.5 drag before it gave only "up" on that collider, while
			// this one is expected to give "begin" and then "cancel".
			Drag(new Vector3(3f, -5f, 0f) + new Vector3(0f, 5f, 0f), new Vector3(9f, 0f, 0f), 10);

			Assert.Equal(new[] { "down", "begin", "end", "up" }, seen);
			Assert.Equal(0.5f, moved.y, 3);
			Assert.Equal(new[] { "up", "begin", "cancel" }, seenB);
		}

		class HornButton : InGameButton
		{
			public int Presses;

			protected override void OnPointerDown() { Presses++; }
		}

		[Fact]
		public void InGameButtonHandsThePointerDownToItsOwnHandler()
		{
			HornButton horn = new GameObject("Horn").AddComponent<HornButton>();
			// Called through the EventSystems interface, so the call takes the same path a UI
			// event would and must reach the subclass's own OnPointerDown.
			UnityEngine.EventSystems.IPointerDownHandler handler = horn;

			handler.OnPointerDown(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(10f, 10f) });

			Assert.Equal(1, horn.Presses);
		}
	}
}
