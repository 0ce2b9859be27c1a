/*
 * Checks the smaller display widgets: label text modes, formats and shrink-to-fit, and the credits
 * roll as its menu opens and closes. It also covers the drag slider, the text that shows a UI
 * slider's value, round progress with the dimmer fade, the pulsing badge, and the message bubble's
 * size, slide and timing. Most objects are built inactive so their fields are set before Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Ui
{
	public class WidgetTests : UiTest
	{
		[Fact]
		public void LabelAppliesDisplayModeAndFormatAndShrinksLongTextToItsBox()
		{
			GameObject go = Inactive("Title", typeof(exSpriteFont), typeof(Label));
			Label label = go.GetComponent<Label>();
			label.textDisplayMode = TextDisplayMode.ForceUpper;
			label.scaleToArea = true;
			// The box the text must fit inside when scaleToArea is on.
			label.limitBoxSize = new Vector2(200f, 50f);
			go.SetActive(true);

			label.Text = "park here";
			Assert.Equal("PARK HERE", label.Text);
			// Short text fits the box, so the font scale stays at 1.
			Assert.Equal(new Vector2(1f, 1f), label.SpriteFont.scale);

			label.Text = "a much longer line that overflows";
			// The small tolerance above 200 allows for float error once the text has been shrunk
			// to fit.
			Assert.True(go.GetComponent<Renderer>().bounds.size.x <= 200.01f);
			Assert.True(label.SpriteFont.scale.x < 1f);

			// With comma grouping, "1234567" is shown as "1,234,567".
			label.textFormat = Label.TextFormat.IntCommaSeparated;
			label.Text = "1234567";
			Assert.Equal("1,234,567", label.Text);
		}

		[Fact]
		public void CreditsRollWhileTheCreditsMenuIsOpenAndResetWhenItCloses()
		{
			GuiCamera();
			GameObject credits = Inactive("CreditsRoll");
			GameObject parent = new GameObject("Lines");
			parent.transform.parent = credits.transform;
			for (int i = 0; i < 3; i++)
			{
				GameObject line = new GameObject("Line" + i, typeof(exSpriteFont));
				line.transform.parent = parent.transform;
				// Three lines placed 40 units apart, going downward.
				line.transform.localPosition = new Vector3(0f, -i * 40f, 0f);
			}
			Credits roll = credits.AddComponent<Credits>();
			roll.parent = parent.transform;
			roll.visibleArea = new Vector2(200f, 100f);
			roll.creditsSpeed = 60f;
			credits.SetActive(true);
			GameObject window = Inactive("Credits", typeof(BoxCollider));
			MenuWindow menu = window.AddComponent<MenuWindow>();
			menu.defaultPlacementData = new MenuWindow.WindowPlacementData();
			window.SetActive(true);
			PlayerLoop.Frame();
			// Before the menu opens the lines sit at -50, which is minus half of the 100-unit
			// visible height.
			Assert.Equal(-50f, parent.transform.localPosition.y);

			MenuManager.Instance.OpenMenu("Credits");
			PlayerLoop.Seconds(1f);
			// One second at speed 60 moves the lines from -50 up to 10.
			Assert.Equal(10f, parent.transform.localPosition.y, 1);

			MenuManager.Instance.CloseMenu("Credits");
			PlayerLoop.Seconds(1f);
			// Closing the menu puts the roll back at its start of -50.
			Assert.Equal(-50f, parent.transform.localPosition.y);
		}

		[Fact]
		public void DraggingTheSliderHandleSetsItsValueAndSliderTextShowsAUiSlidersValue()
		{
			GuiCamera();
			// The collider is 4 wide and centred at 0, spanning -2 to 2; the bounds are taken from
			// it.
			GameObject go = Touchable("Volume", Vector3.zero, new Vector3(4f, 1f, 0f), typeof(ObserverCollider), typeof(BoundsObject), typeof(DragSlider));
			go.GetComponent<BoundsObject>().boundsMode = BoundsObject.BoundsCalculation.MainCollider;
			GameObject handle = new GameObject("Handle");
			handle.transform.parent = go.transform;
			GameObject bar = new GameObject("Bar");
			bar.transform.parent = go.transform;
			DragSlider slider = go.GetComponent<DragSlider>();
			slider.sliderHandle = handle.transform;
			slider.currentValueBar = bar.transform;
			// Value 0.5 puts the handle in the middle of the slider.
			slider.defaultValue = 0.5f;
			go.GetComponent<ObserverCollider>().cancelOnExitCollider = false;
			go.SetActive(true);
			List<float> values = new List<float>();
			slider.ValueChanged += v => values.Add(v);
			PlayerLoop.Frame();
			Assert.Equal(0.5f, slider.Value);

			// Moving 1 unit across the 4-unit width adds 1/4 to the value: 0.5 + 0.25 = 0.75. The
			// handle ends at local x 1 and the bar is scaled to 0.75.
			Drag(new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f));

			Assert.Equal(0.75f, slider.Value, 3);
			Assert.Equal(1f, handle.transform.localPosition.x, 3);
			Assert.Equal(0.75f, bar.transform.localScale.x, 3);
			Assert.Equal(0.75f, values[values.Count - 1], 3);

			GameObject ui = Inactive("UiSlider", typeof(Slider));
			GameObject text = Inactive("Value", typeof(Text), typeof(SliderText));
			text.transform.parent = ui.transform;
			ui.SetActive(true);
			text.SetActive(true);
			ui.GetComponent<Slider>().value = 0.25f;
			// SliderText shows the UI slider's value of 0.25 as the text "0.25".
			Assert.Equal("0.25", text.GetComponent<Text>().text);
		}

		[Fact]
		public void RoundProgressReportsTimePassedAndDimmerFadesItsMeshIn()
		{
			GameObject go = Inactive("Timer");
			// A one-second rotation to 180 degrees about z is the animation the progress display
			// drives.
			GameObjectAnimation anim = Animation(go, 1f, new AnimationData { animationType = AnimationData.AnimationType.Rotate, rotationFromType = AnimationData.RotationType.LocalRotation, rotationToType = AnimationData.RotationType.LocalRotation, rotationTo = new Vector3(0f, 0f, 180f) });
			RoundProgress progress = go.AddComponent<RoundProgress>();
			progress.gameObjectAnimation = anim;
			GameObject dim = Inactive("Dimmer", typeof(MeshFilter), typeof(MeshRenderer));
			Mesh mesh = new Mesh();
			// Four vertices to match the four colours given for each dimmer state.
			mesh.vertices = new Vector3[4];
			dim.GetComponent<MeshFilter>().mesh = mesh;
			Dimmer dimmer = dim.AddComponent<Dimmer>();
			dimmer.animationTime = 0.5f;
			dimmer.colorsTransparent = new[] { new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0f) };
			dimmer.colorsDimm = new[] { new Color(0f, 0f, 0f, 0.6f), new Color(0f, 0f, 0f, 0.6f), new Color(0f, 0f, 0f, 0.6f), new Color(0f, 0f, 0f, 0.6f) };
			go.SetActive(true);
			dim.SetActive(true);
			bool passed = false, dimmed = false;
			progress.TimePassed += () => passed = true;
			dimmer.DimmerEnabled += d => dimmed = true;

			progress.PlayProgress(0.5f);
			dimmer.EnableDimm();
			// A quarter second in, the progress run must still be going with progress near a half,
			// and the dimmer mesh must already be rendering.
			PlayerLoop.Seconds(0.25f);
			Assert.True(progress.IsRunning);
			Assert.InRange(progress.Progress, 0.3f, 0.7f);
			Assert.True(dim.GetComponent<Renderer>().enabled);
			PlayerLoop.Seconds(0.5f);

			Assert.True(passed);
			Assert.True(dimmed);
			// After the fade the vertex alpha has reached the dimmed 0.6.
			Assert.Equal(0.6f, dim.GetComponent<MeshFilter>().mesh.colors[0].a, 3);
		}

		[Fact]
		public void PopingPulsesBetweenItsLimitsUntilSwitchedOff()
		{
			GameObject go = new GameObject("Badge");
			// A starting scale of 15 makes the pulse limits easy to read: 0.8 and 1.2 times 15 are
			// 12 and 18.
			go.transform.localScale = new Vector3(15f, 15f, 15f);
			Poping poping = go.AddComponent<Poping>();
			PlayerLoop.Frame();

			poping.SetBool(true);
			float min = 15f, max = 15f;
			for (int i = 0; i < 120; i++)
			{
				PlayerLoop.Frame();
				min = Mathf.Min(min, go.transform.localScale.x);
				max = Mathf.Max(max, go.transform.localScale.x);
			}
			// Over 120 frames the scale is expected to swing from about 12 to about 18.
			Assert.InRange(min, 11.7f, 12.1f);
			Assert.InRange(max, 17.9f, 18.3f);

			poping.SetBool(false);
			PlayerLoop.Frames(5);
			// Switching off brings the badge back to its original scale of 15 within five frames.
			Assert.Equal(new Vector3(15f, 15f, 15f), go.transform.localScale);
		}

		[Fact]
		public void MessageBubbleSizesToItsTextSlidesInAndLeavesAfterTheDuration()
		{
			GameObject go = Inactive("Bubble");
			GameObject body = Inactive("Body", typeof(BoxCollider));
			body.transform.parent = go.transform;
			// The body slides in from y = -8 to y = -3 over half a second.
			GameObjectAnimation slide = Animation(body, 0.5f, new AnimationData { animationType = AnimationData.AnimationType.Move, positionFromType = AnimationData.PositionType.LocalPosition, positionFrom = new Vector3(0f, -8f, 0f), positionToType = AnimationData.PositionType.LocalPosition, positionTo = new Vector3(0f, -3f, 0f) });
			GameObjectAnimation idle = Animation(go, 0.5f, new AnimationData { animationType = AnimationData.AnimationType.Scale, scaleFromType = AnimationData.ScaleType.CurrentScale, scaleToType = AnimationData.ScaleType.LocalScale, scaleTo = new Vector3(1.1f, 1.1f, 1f) });
			// PingPong keeps the idle scale going back and forth, so IsPlaying stays true while
			// the bubble is shown.
			idle.wrapMode = GameObjectAnimation.AnimationWrapMode.PingPong;
			MessageBubble bubble = go.AddComponent<MessageBubble>();
			bubble.border = new GameObject("Border", typeof(exSpriteBorder)).GetComponent<exSpriteBorder>();
			bubble.font = new GameObject("Text", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
			bubble.offscreenAnimation = slide;
			bubble.idleAnimation = idle;
			bubble.margin = new Vector2(4f, 2f);
			go.SetActive(true);
			body.SetActive(true);
			PlayerLoop.Frame();

			bubble.DisplayMessage("Park here", 1f);
			PlayerLoop.Seconds(0.6f);

			// The border is the text's width at 10 per world unit, plus 4, the margin's x.
			Assert.Equal(bubble.font.boundingRect.width * 10f + 4f, bubble.border.width, 3);
			// The collider is scaled back down by 10, so it matches the border in world units.
			Assert.Equal(bubble.border.width / 10f, body.GetComponent<BoxCollider>().size.x, 3);
			Assert.Equal(-3f, body.transform.localPosition.y, 3);
			Assert.True(idle.IsPlaying);
			// At 2.1 seconds in all, past the 1-second display time, the body has slid back to -8
			// and the idle animation has stopped.
			PlayerLoop.Seconds(1.5f);
			Assert.Equal(-8f, body.transform.localPosition.y, 3);
			Assert.False(idle.IsPlaying);
		}
	}
}
