/*
 * Tests how steering layouts are chosen and switched on the HUD. Level builds a fresh scene with
 * Car and Boat setups, hand and type switch buttons and a car. It records every layout object in
 * the layouts map under names such as Car1R (setup, type index, hand). The tests then tap buttons
 * or change the setup and check with AssertOnlyActive that exactly one layout shows. The last test
 * drives EnablingStateControll through next and previous buttons.
 */
using System.Collections.Generic;
using ParkingGame.VehicleSettings;
using UnityEngine;
using Xunit;

namespace Game.Tests.VehicleControls
{
	public class SteeringLayoutTests : VehicleTest
	{
		static readonly Vector3 LeftHandAt = new Vector3(-4f, 3f, 0f);
		static readonly Vector3 RightHandAt = new Vector3(-2f, 3f, 0f);
		static readonly Vector3 Type0At = new Vector3(2f, 3f, 0f);

		readonly Dictionary<string, GameObject> layouts = new Dictionary<string, GameObject>();

		/// <summary>
		/// Builds count types, each with a left and a right object. The default hand and type pick
		/// one of them, so Car with Right and type 1 maps to Car1R.
		/// </summary>
		SteeringOptionsManager.SteeringSetup Setup(SteeringSetupName name, SteeringHand hand, int type, int count = 2)
		{
			SteeringOptionsManager.SteeringType[] types = new SteeringOptionsManager.SteeringType[count];
			for (int i = 0; i < types.Length; i++)
			{
				types[i] = new SteeringOptionsManager.SteeringType { left = new GameObject(name.ToString() + i + "L"), right = new GameObject(name.ToString() + i + "R") };
				layouts[name.ToString() + i + "L"] = types[i].left;
				layouts[name.ToString() + i + "R"] = types[i].right;
			}
			return new SteeringOptionsManager.SteeringSetup { setupName = name, defaultHand = hand, defaultType = type, steeringTypes = types };
		}

		/// <summary>
		/// Touchable returns the object inactive, so set configures the command before the button
		/// wakes.
		/// </summary>
		GameObject LayoutButton<T>(string name, Vector3 at, System.Action<T> set) where T : Component
		{
			GameObject go = Touchable(name, at, typeof(ObserverCollider), typeof(SwitchButton), typeof(T));
			set(go.GetComponent<T>());
			go.SetActive(true);
			return go;
		}

		/// <summary>The HUD of a level: the layouts of two setups, the hand and type switches, and a car of the given setup.</summary>
		void Level(SteeringSetupName setup, int carTypes = 2)
		{
			Manager();
			CameraRig();
			GuiCamera();
			// Level can run more than once in a test, so earlier entries are dropped before the
			// new objects are recorded.
			layouts.Clear();
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings.SteeringSetup = setup;
			GameObject hud = new GameObject("SteeringLayouts");
			hud.SetActive(false);
			// The manager is added while the HUD is inactive so that both setups are in place
			// before it wakes. Both setups default to the right hand and type 1.
			hud.AddComponent<SteeringOptionsManager>().steeringSetups = new[] { Setup(SteeringSetupName.Car, SteeringHand.Right, 1, carTypes), Setup(SteeringSetupName.Boat, SteeringHand.Right, 1) };
			hud.SetActive(true);
			new GameObject("SteeringButtons", typeof(SteeringButtonsControll));
			LayoutButton<SetSteeringLayoutHandCommand>("LeftHand", LeftHandAt, c => c.handValue = SteeringHand.Left);
			LayoutButton<SetSteeringLayoutHandCommand>("RightHand", RightHandAt, c => c.handValue = SteeringHand.Right);
			LayoutButton<SetSteeringLayoutTypeCommand>("Type0", Type0At, c => c.typeValue = 0);
			MakeCar(Vector3.zero);
			PlayerLoop.Frames(2);
			VehicleLoaded();
			PlayerLoop.Frame();
		}

		void AssertOnlyActive(string layout)
		{
			// The key is passed as the message, so a failure names the layout that was in the
			// wrong state.
			foreach (KeyValuePair<string, GameObject> pair in layouts)
				Assert.True(pair.Key == layout ? pair.Value.activeSelf : !pair.Value.activeSelf, pair.Key);
		}

		[Fact]
		public void LayoutIsPickedPerSetupAndHandSavedAndShownAgainAfterRestart()
		{
			Level(SteeringSetupName.Car);
			AssertOnlyActive("Car1R");
			Assert.Same(layouts["Car1R"], SteeringOptionsManager.Instance.CurrentSteeringSetupObject);

			// Tapping the left hand turns Car1R into Car1L and switches off the right-hand button.
			// Tapping Type0 then keeps the hand and gives Car0L.
			Tap(LeftHandAt);
			AssertOnlyActive("Car1L");
			Assert.False(GameObject.Find("RightHand").GetComponent<SwitchButton>().State);
			Tap(Type0At);
			AssertOnlyActive("Car0L");
			Assert.Empty(PlayerLoop.Exceptions);

			// The reset and a reload of PlayerPrefs start over. The Car choice, including the
			// switch states, is expected to come back from the saved prefs.
			PlayerLoop.Reset();
			PlayerPrefs.Reload();
			Level(SteeringSetupName.Car);
			AssertOnlyActive("Car0L");
			Assert.True(GameObject.Find("LeftHand").GetComponent<SwitchButton>().State);
			Assert.True(GameObject.Find("Type0").GetComponent<SwitchButton>().State);

			PlayerLoop.Reset();
			// Boat keeps its own default, Boat1R; the saved Car choice does not carry over.
			Level(SteeringSetupName.Boat);
			AssertOnlyActive("Boat1R");
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void AVehicleOfASetupWithoutThePadLayoutGetsItsDefaultLayout()
		{
			// There are four Car types here, and with a pad connected the car is expected to show
			// Car3R, the last type. Boat has only two types, so after the setup switch it shows
			// its default Boat1R.
			Level(SteeringSetupName.Car, 4);
			new GameObject("PadInput", typeof(PadInput));
			Input.JoystickNames = new[] { "MOGA Pro Controller" };
			PlayerLoop.Seconds(1.1f);
			AssertOnlyActive("Car3R");

			VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings.SteeringSetup = SteeringSetupName.Boat;
			VehicleLoaded();
			AssertOnlyActive("Boat1R");
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void LayoutButtonsStepThroughTheLayoutsAndWrapAround()
		{
			GuiCamera();
			GameObject[] shown = { new GameObject("Wheel"), new GameObject("Arrows"), new GameObject("Tilt") };
			GameObject stateObject = new GameObject("Layouts");
			stateObject.SetActive(false);
			EnablingStateControll states = stateObject.AddComponent<EnablingStateControll>();
			// maxState 2 covers the three objects at indexes 0 to 2, and allowRotateState lets the
			// state wrap.
			states.maxState = 2;
			states.allowRotateState = true;
			states.stateObjects = shown;
			stateObject.SetActive(true);
			Vector3 next = new Vector3(3f, -3f, 0f), previous = new Vector3(-3f, -3f, 0f);
			GameObject nextButton = Touchable("Next", next, typeof(ObserverCollider), typeof(Button), typeof(ChangeSteeringLayoutButtonCommand));
			nextButton.GetComponent<ChangeSteeringLayoutButtonCommand>().steeringControll = states;
			nextButton.SetActive(true);
			GameObject previousButton = Touchable("Previous", previous, typeof(ObserverCollider), typeof(Button), typeof(ChangeSteeringLayoutButtonCommand));
			previousButton.GetComponent<ChangeSteeringLayoutButtonCommand>().steeringControll = states;
			previousButton.GetComponent<ChangeSteeringLayoutButtonCommand>().direction = ChangeSteeringLayoutButtonCommand.ChangeDirection.Decrease;
			previousButton.SetActive(true);
			PlayerLoop.Frame();
			Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(shown, o => o.activeSelf));

			Tap(next);
			Tap(next);
			Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(shown, o => o.activeSelf));
			// A third next from state 2 wraps to 0, and previous from 0 wraps back to 2.
			Tap(next);
			Assert.Equal(0, states.State);
			Tap(previous);
			Assert.Equal(2, states.State);
			Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(shown, o => o.activeSelf));
		}
	}
}
