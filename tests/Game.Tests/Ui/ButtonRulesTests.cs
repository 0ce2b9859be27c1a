/*
 * Tests for conditional, switch and stepping buttons, driven by simulated taps and drags on
 * touchable objects under a GUI camera. Two nested condition types feed the buttons. One returns a
 * fixed result. The other never passes and records, in a shared static list, each object asked to
 * fulfil itself. The tests check AND/OR merging of conditions, the priority order in which async
 * conditions are tried, a radio-style switch group, and a stepper that moves by tap side and drag
 * direction.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class ButtonRulesTests : UiTest
	{
		/// <summary>
		/// A condition whose result is set directly through ok, so each test case chooses its own
		/// pass/fail pattern.
		/// </summary>
		class Fixed : ButtonCondition
		{
			public bool ok;

			public override bool IsFullfiled() { return ok; }
		}

		class Later : ButtonConditionAsync
		{
			/// <summary>
			/// Static and shared by every instance, so the test that uses it clears it first.
			/// </summary>
			public static List<string> Tried = new List<string>();

			public override bool IsFullfiled() { return false; }

			public override void TryFulfilling() { Tried.Add(name); }
		}

		/// <summary>
		/// Adds one Fixed condition for each result, in order, and the button's logic merger
		/// combines them.
		/// </summary>
		GameObject MakeConditional(global::ConditionalButton.ConditionLogicMerger logic, params bool[] results)
		{
			GameObject go = Touchable("Buy", Vector3.zero, new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(ConditionalButton));
			go.GetComponent<ConditionalButton>().logicMerger = logic;
			foreach (bool result in results) go.AddComponent<Fixed>().ok = result;
			go.SetActive(true);
			return go;
		}

		/// <summary>
		/// AND needs both conditions true and OR needs either. For example, AND with true and false
		/// gives zero ButtonUp events, and OR with false and true gives one.
		/// </summary>
		[Theory]
		[InlineData(global::ConditionalButton.ConditionLogicMerger.AND, true, true, 1)]
		[InlineData(global::ConditionalButton.ConditionLogicMerger.AND, true, false, 0)]
		[InlineData(global::ConditionalButton.ConditionLogicMerger.OR, false, true, 1)]
		[InlineData(global::ConditionalButton.ConditionLogicMerger.OR, false, false, 0)]
		public void ConditionalButtonPressesOnlyWhenItsConditionsPass(global::ConditionalButton.ConditionLogicMerger logic, bool first, bool second, int presses)
		{
			GuiCamera();
			GameObject go = MakeConditional(logic, first, second);
			int ups = 0;
			go.GetComponent<ConditionalButton>().ButtonUp += b => ups++;
			PlayerLoop.Frame();

			Tap(Vector3.zero);

			Assert.Equal(presses, ups);
		}

		[Fact]
		public void AsyncConditionsAreTriedByPriorityAndPressOnceFulfilled()
		{
			GuiCamera();
			Later.Tried.Clear();
			GameObject go = Touchable("Unlock", Vector3.zero, new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(ConditionalButton));
			ConditionalButton button = go.GetComponent<ConditionalButton>();
			button.logicMerger = global::ConditionalButton.ConditionLogicMerger.OR;
			button.conditionFullfiledAction = global::ConditionalButton.ConditionFullfiledAction.Immediate;
			Later video = go.AddComponent<Later>();
			video.name = "video";
			// Video has priority 2 and coins priority 1. The first tap tries only coins, so the
			// lower number is tried first.
			video.conditionPriority = 2;
			Later coins = new GameObject("coins").AddComponent<Later>();
			coins.conditionPriority = 1;
			button.buttonConditions = new ButtonCondition[] { video, coins };
			go.SetActive(true);
			int ups = 0;
			button.ButtonUp += b => ups++;
			PlayerLoop.Frame();

			Tap(Vector3.zero);
			// No condition has passed yet, so the tap must not raise ButtonUp.
			Assert.Equal(new[] { "coins" }, Later.Tried);
			Assert.Equal(0, ups);

			// When coins fails, the next condition, video, is tried. Fulfilling video then presses
			// the button once, because the Immediate action is set.
			coins.OnConditionFailedEvent();
			Assert.Equal(new[] { "coins", "video" }, Later.Tried);
			video.OnConditionFullfilled();
			Assert.Equal(1, ups);
		}

		[Fact]
		public void SwitchButtonGroupKeepsOneButtonOnAndSwitchObjectCommandFollows()
		{
			GuiCamera();
			GameObject group = Inactive("Group");
			SwitchButton[] buttons = new SwitchButton[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject b = Touchable("Option" + i, new Vector3(i * 3f - 3f, 0f, 0f), new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(SwitchButton));
				b.transform.parent = group.transform;
				buttons[i] = b.GetComponent<SwitchButton>();
				b.SetActive(true);
			}
			// defaultState is set before the group is activated, so button 0 starts on and the
			// others start off.
			buttons[0].defaultState = true;
			GameObject on = new GameObject("On"), off = new GameObject("Off");
			// The command sits on the third button. Once that button is switched on, its On object
			// is expected active and its Off object inactive.
			SwitchObjectCommand command = buttons[2].gameObject.AddComponent<SwitchObjectCommand>();
			command.stateOn = on;
			command.stateOff = off;
			group.AddComponent<SwitchButtonGroup>();
			group.SetActive(true);
			PlayerLoop.Frame();
			Assert.Equal(new[] { true, false, false }, new[] { buttons[0].State, buttons[1].State, buttons[2].State });

			Tap(buttons[2].transform.position);
			Assert.Equal(new[] { false, false, true }, new[] { buttons[0].State, buttons[1].State, buttons[2].State });
			Assert.True(on.activeSelf);
			Assert.False(off.activeSelf);

			// Tapping the button that is already on leaves it on, so the group never has all
			// buttons off.
			Tap(buttons[2].transform.position);
			Assert.True(buttons[2].State);

			// Turning another button on switches the current one off.
			Tap(buttons[1].transform.position);
			Assert.Equal(new[] { false, true, false }, new[] { buttons[0].State, buttons[1].State, buttons[2].State });
		}

		[Fact]
		public void StateControllStepsByTapSideAndSlideDirection()
		{
			GuiCamera();
			GameObject go = Touchable("Gears", Vector3.zero, new Vector3(4f, 1f, 0f), typeof(ObserverCollider), typeof(StateControll));
			StateControll control = go.GetComponent<StateControll>();
			// The stepper ranges from 0 to 2 and starts at 1.
			control.minState = 0;
			control.maxState = 2;
			control.defaultState = 1;
			go.GetComponent<ObserverCollider>().cancelOnExitCollider = false;
			go.SetActive(true);
			List<int> states = new List<int>();
			control.StateChange += (s, last) => states.Add(s);
			PlayerLoop.Frame();

			// The expected list begins with the default 1, before any input. A right-side tap
			// steps to 2. A second right tap stays at the maximum with no event. The leftward drag
			// steps to 1. Two left taps give 0 and then stay at the minimum.
			Tap(new Vector3(1.5f, 0f, 0f));
			Tap(new Vector3(1.5f, 0f, 0f));
			Drag(new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f));
			Tap(new Vector3(-1.5f, 0f, 0f));
			Tap(new Vector3(-1.5f, 0f, 0f));

			Assert.Equal(new[] { 1, 2, 1, 0 }, states);
			Assert.Equal(0, control.State);
		}
	}
}
