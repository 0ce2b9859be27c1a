/*
 * Checks the UI tween components against the frame loop. GameObjectAnimation plays a list of
 * AnimationData entries (move, scale, rotate, sprite tint) over a set time, forward or in reverse,
 * with wrap modes and finish and stop events. AnimMaster and AnimationContainers.Animator run
 * standalone tweens, by id or as coroutines, and GameObjectAnimationPMGUI plays its own data type.
 * Most tests build the object inactive, attach the animation and then activate it. Time is
 * advanced with PlayerLoop.Seconds, and positions are compared within 0.001 units.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class AnimationTests : UiTest
	{
		static void Near(Vector3 expected, Vector3 actual)
		{
			// Compares by the distance between the vectors, so float drift and Euler angle noise
			// stay under 0.001.
			Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + " but was " + actual);
		}

		[Fact]
		public void PlayMovesFromScreenEdgeScalesRotatesAndTintsWithEasingThenReverses()
		{
			GuiCamera();
			GameObject go = Touchable("Panel", Vector3.zero, new Vector3(2f, 2f, 0f), typeof(BoundsObject));
			go.GetComponent<BoundsObject>().boundsMode = BoundsObject.BoundsCalculation.MainCollider;
			exSprite sprite = new GameObject("Sprite", typeof(exSprite)).GetComponent<exSprite>();
			GameObjectAnimation anim = Animation(go, 1f,
				new AnimationData { animationType = AnimationData.AnimationType.Move, positionFromType = AnimationData.PositionType.ScreenEdgeOutside, positionFromEdge = ScreenEdgePosition.Left, positionToType = AnimationData.PositionType.LocalPosition },
				new AnimationData { animationType = AnimationData.AnimationType.Scale, scaleFromType = AnimationData.ScaleType.CurrentScale, scaleToType = AnimationData.ScaleType.LocalScale, scaleTo = new Vector3(2f, 2f, 1f) },
				new AnimationData { animationType = AnimationData.AnimationType.Rotate, rotationFromType = AnimationData.RotationType.CurrentRotation, rotationToType = AnimationData.RotationType.LocalRotation, rotationTo = new Vector3(0f, 0f, 90f) },
				new AnimationData { animationType = AnimationData.AnimationType.exSpriteColor, colorFromType = AnimationData.ColorType.CurrentColor, colorToType = AnimationData.ColorType.Color, colorTo = Color.red });
			anim.sprites = new[] { sprite };
			anim.boundsObject = go.GetComponent<BoundsObject>();
			go.SetActive(true);
			List<string> finished = new List<string>();
			anim.AnimationFinished += a => finished.Add(a.name);
			PlayerLoop.Frame();

			anim.Play();
			// 5 * 1280 / 720 is about 8.89, so the start x is about -9.89.
			float offscreen = -(5f * 1280f / 720f + 1f);
			Near(new Vector3(offscreen, 0f, 0f), go.transform.localPosition);
			PlayerLoop.Seconds(0.5f);
			// Halfway through, the panel has covered at least 95% of the distance from the edge,
			// since x lies between 5% of offscreen and 0.
			Assert.InRange(go.transform.localPosition.x, offscreen * 0.05f, 0f);
			Assert.True(anim.IsPlaying);
			// 1.1 s in total, past the 1 s length, so the animation has finished.
			PlayerLoop.Seconds(0.6f);

			Near(Vector3.zero, go.transform.localPosition);
			Near(new Vector3(2f, 2f, 1f), go.transform.localScale);
			Near(new Vector3(0f, 0f, 90f), go.transform.localRotation.eulerAngles);
			Assert.Equal(Color.red, sprite.color);
			Assert.Equal(new[] { "Panel" }, finished);
			Assert.False(anim.IsPlaying);

			// Reverse runs the entries back toward their start values.
			anim.PlayReverse();
			PlayerLoop.Seconds(1.1f);
			// Going back ends one unit further out than the forward start, at full scale and white
			// tint, and raises AnimationFinished a second time.
			Near(new Vector3(offscreen - 1f, 0f, 0f), go.transform.localPosition);
			Near(Vector3.one, go.transform.localScale);
			Assert.Equal(Color.white, sprite.color);
			Assert.Equal(2, finished.Count);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(GameObjectAnimation.AnimationWrapMode.None, 2f, 2f, true)]
		[InlineData(GameObjectAnimation.AnimationWrapMode.Loop, 0.4f, 0.7f, false)]
		[InlineData(GameObjectAnimation.AnimationWrapMode.PingPong, 1.3f, 1.6f, false)]
		public void WrapModesDecideWhatFollowsTheLastFrame(GameObjectAnimation.AnimationWrapMode wrap, float minX, float maxX, bool finishes)
		{
			GameObject go = Inactive("Blink");
			GameObjectAnimation anim = Animation(go, 1f, new AnimationData { animationType = AnimationData.AnimationType.Move, ease = (Ease)(-1), positionFromType = AnimationData.PositionType.LocalPosition, positionToType = AnimationData.PositionType.LocalPosition, positionTo = new Vector3(2f, 0f, 0f) });
			anim.wrapMode = wrap;
			go.SetActive(true);
			bool done = false;
			anim.AnimationFinished += a => done = true;

			anim.Play();
			// 1.3 s on a 1 s pass of 2 units is 0.3 s into a second pass: at even speed that is x
			// 0.6 going out again or 1.4 coming back, inside each row's range.
			PlayerLoop.Seconds(1.3f);

			Assert.InRange(go.transform.localPosition.x, minX, maxX);
			// Only the None wrap mode stops at the end and raises AnimationFinished.
			Assert.Equal(finishes, done);
		}

		[Fact]
		public void PlayingAgainWhileRunningRestartsAndFinishesOnce()
		{
			GameObject go = Inactive("Timer");
			GameObjectAnimation anim = Animation(go, 1f, new AnimationData { animationType = AnimationData.AnimationType.Move, positionFromType = AnimationData.PositionType.LocalPosition, positionToType = AnimationData.PositionType.LocalPosition, positionTo = new Vector3(2f, 0f, 0f) });
			go.SetActive(true);
			int finished = 0;
			anim.AnimationFinished += a => finished++;

			anim.Play();
			PlayerLoop.Seconds(0.5f);
			// Playing again halfway restarts the timing from this call.
			anim.Play();
			PlayerLoop.Seconds(0.7f);
			// 1.2 s after the first Play but only 0.7 s after the second, the animation has not
			// finished.
			Assert.Equal(0, finished);
			Assert.True(anim.IsPlaying);
			PlayerLoop.Seconds(0.5f);

			// The finish event fires once for both Play calls.
			Assert.Equal(1, finished);
			Near(new Vector3(2f, 0f, 0f), go.transform.localPosition);
		}

		[Fact]
		public void StopLeavesTheFrameAndRewindReturnsToTheStart()
		{
			GameObject go = Inactive("Door");
			// From the current position plus a relative (0, 4, 0), so from (1, 0, 0) the end is
			// (1, 4, 0).
			GameObjectAnimation anim = Animation(go, 1f, new AnimationData { animationType = AnimationData.AnimationType.Move, positionFromType = AnimationData.PositionType.CurrentPosition, positionToType = AnimationData.PositionType.RelativeVector, positionTo = new Vector3(0f, 4f, 0f) });
			go.transform.localPosition = new Vector3(1f, 0f, 0f);
			go.SetActive(true);
			bool stopped = false, finished = false;
			anim.AnimationStopped += a => stopped = true;
			anim.AnimationFinished += a => finished = true;

			anim.Play();
			PlayerLoop.Seconds(0.3f);
			// Stop after 0.3 s freezes the animation mid-way, raising AnimationStopped and not
			// AnimationFinished.
			anim.Stop();
			float y = go.transform.localPosition.y;
			PlayerLoop.Seconds(1f);

			Assert.True(stopped);
			Assert.False(finished);
			Assert.InRange(y, 0.1f, 3.99f);
			Assert.Equal(y, go.transform.localPosition.y);
			// SetLastFrame jumps to the end values and Rewind back to the start values, both
			// without play time.
			anim.SetLastFrame();
			Near(new Vector3(1f, 4f, 0f), go.transform.localPosition);
			anim.Rewind();
			Near(new Vector3(1f, 0f, 0f), go.transform.localPosition);
		}

		[Fact]
		public void AnimMasterAndAnimatorTweensReachTheirTargetsUnlessStopped()
		{
			GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C");
			List<int> stops = new List<int>(), interrupts = new List<int>();
			StopAnimMasterCoroutine onStop = id => stops.Add(id), onInterrupt = id => interrupts.Add(id);
			// These events are static, so the handlers are removed in the finally block to keep
			// them from reaching other tests.
			AnimMaster.stopAnimationEvent += onStop;
			AnimMaster.interruptAnimationEvent += onInterrupt;
			try
			{
				int move = AnimMaster.MoveTo(a, new Vector3(3f, 0f, 0f), 0.5f);
				int scale = AnimMaster.ScaleTo(b, new Vector3(2f, 2f, 2f), 0.5f);
				// The coroutine is hosted on a, with an exponential ease-in toward y 5.
				a.AddComponent<CoroutineOwner>().StartCoroutine(AnimationContainers.Animator.MoveTo(c.transform, new Vector3(0f, 5f, 0f), 0.5f, Ease.EaseInExpo));
				PlayerLoop.Seconds(0.25f);
				// Halfway through, the eased move has covered under a tenth of its 5-unit path.
				Assert.InRange(c.transform.localPosition.y, 0f, 0.5f);
				// Stopping the scale tween by its id leaves b part-way and raises the interrupt
				// event for that id, not the stop event.
				AnimMaster.StopCoroutine(scale);
				PlayerLoop.Seconds(0.5f);

				Near(new Vector3(3f, 0f, 0f), a.transform.position);
				Assert.InRange(b.transform.localScale.x, 1.01f, 1.99f);
				Near(new Vector3(0f, 5f, 0f), c.transform.localPosition);
				// The move finished by itself and raised only the stop event, with its own id.
				Assert.Equal(new[] { move }, stops);
				Assert.Equal(new[] { scale }, interrupts);
				Assert.False(AnimMaster.CoroutineStillAlive(move));
			}
			finally
			{
				AnimMaster.stopAnimationEvent -= onStop;
				AnimMaster.interruptAnimationEvent -= onInterrupt;
			}
		}

		/// <summary>
		/// An empty component used only to run the coroutine.
		/// </summary>
		class CoroutineOwner : MonoBehaviour { }

		[Fact]
		public void PmguiAnimationMovesOnTheSharedContainers()
		{
			GameObject go = Inactive("Old");
			GameObjectAnimationPMGUI anim = go.AddComponent<GameObjectAnimationPMGUI>();
			anim.animationTime = 0.5f;
			// Only the move entry has isUsed set; the scale and rotate entries leave it false.
			anim.animationData = new[]
			{
				new AnimationDataPMGUI { animationType = AnimationDataPMGUI.AnimationType.Move, isUsed = true, positionFromType = AnimationDataPMGUI.PositionType.CurrentPosition, positionToType = AnimationDataPMGUI.PositionType.LocalPosition, positionTo = new Vector3(0f, -3f, 0f) },
				new AnimationDataPMGUI { animationType = AnimationDataPMGUI.AnimationType.Scale },
				new AnimationDataPMGUI { animationType = AnimationDataPMGUI.AnimationType.Rotate }
			};
			go.SetActive(true);
			bool finished = false;
			anim.AnimationFinished += x => finished = true;

			anim.Play();
			PlayerLoop.Seconds(0.6f);

			Near(new Vector3(0f, -3f, 0f), go.transform.localPosition);
			Assert.True(finished);
		}
	}
}
