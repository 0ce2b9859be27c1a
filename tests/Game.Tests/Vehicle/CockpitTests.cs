/*
 * Builds a car with a cockpit of touch buttons and taps each one in turn. The taps cover horn,
 * blinkers, gear, wipers, sport mode, siren, seatbelt and doors. Each tap is followed by a check
 * on the car, the siren or the comfort score. The order matters: the comfort checks rely on the
 * seatbelt bonus being counted once before the door tap adds its own points.
 */
using ParkingGame.Scoring;
using ParkingGame.VehicleSettings;
using UnityEngine;
using Xunit;

namespace Game.Tests.VehicleControls
{
	public class CockpitTests : VehicleTest
	{
		/// <summary>
		/// Adds the given command beside a button on a touch collider at the given place and
		/// activates it at once.
		/// </summary>
		GameObject CommandButton<T>(string name, Vector3 at) where T : Component
		{
			GameObject go = Touchable(name, at, typeof(ObserverCollider), typeof(Button), typeof(T));
			go.SetActive(true);
			return go;
		}

		/// <summary>
		/// Sets up a message manager with an inactive label, so code that shows messages during the
		/// test has one to use.
		/// </summary>
		static void Messages()
		{
			GameObject label = new GameObject("Label", typeof(MessageLabel));
			label.SetActive(false);
			GameObject go = new GameObject("Messages");
			go.SetActive(false);
			go.AddComponent<MessageDisplayManager>().label = label.GetComponent<MessageLabel>();
			go.SetActive(true);
		}

		[Fact]
		public void CockpitButtonsWorkTheCarAndTheComfortScore()
		{
			Manager();
			CameraRig();
			GuiCamera();
			Messages();
			VehicleSettingsManager.Instance.LoadVehicleSettings(GameDifficulty.Normal, VehicleType.Car0);
			ComfortPoints comfort = new GameObject("ComfortPoints", typeof(ComfortPoints)).GetComponent<ComfortPoints>();
			comfort.objectsToDisableOnCutScene = new GameObject[0];
			Car car = MakeCar(new Vector3(0f, 0f, 30f));
			Animator wipers = car.gameObject.AddComponent<Animator>();
			car.insideWipers = wipers;
			car.SoundController.CarHornSource.clip = Resources.Load<AudioClip>("Audio/Sound/Car/horn");
			car.gameObject.AddComponent<CarSportMode>();
			GameObject sirenObject = new GameObject("Siren");
			sirenObject.SetActive(false);
			Siren siren = sirenObject.AddComponent<Siren>();
			siren.light = new GameObject("SirenLight");
			siren.light.SetActive(false);
			siren.audio = sirenObject.AddComponent<AudioSource>();
			siren.audio.clip = Resources.Load<AudioClip>("Audio/Sound/Car/siren");
			sirenObject.SetActive(true);

			// Button centres are 2 units apart in two rows, so no tap can land on a neighbouring
			// button.
			Vector3 horn = new Vector3(-4f, 3f, 0f), left = new Vector3(-2f, 3f, 0f), right = new Vector3(0f, 3f, 0f);
			Vector3 gearUp = new Vector3(2f, 3f, 0f), wiper = new Vector3(4f, 3f, 0f), sport = new Vector3(-4f, 0f, 0f);
			Vector3 sirenSwitch = new Vector3(-2f, 0f, 0f), seatbelt = new Vector3(0f, 0f, 0f), doors = new Vector3(2f, 0f, 0f);
			CommandButton<CarHornCommand>("Horn", horn);
			CommandButton<BlinkersCommand>("LeftBlinker", left).GetComponent<BlinkersCommand>().left = true;
			CommandButton<BlinkersCommand>("RightBlinker", right);
			CommandButton<ChangeGearCommand>("GearUp", gearUp);
			GameObject wiperButton = CommandButton<WipersCommand>("Wipers", wiper);
			CommandButton<SportCommand>("Sport", sport);
			Touchable("Siren", sirenSwitch, typeof(ObserverCollider), typeof(SwitchButton), typeof(ToggleSirenCommand)).SetActive(true);
			CommandButton<SeatbeltCommand>("Seatbelt", seatbelt);
			GameObject doorButton = CommandButton<ChangeDoorCommand>("ChangeDoorButton", doors);
			PlayerLoop.Frames(2);
			VehicleLoaded();
			PlayerLoop.Frame();
			// Once the vehicle is loaded, the door button is hidden and the comfort score starts
			// at 500.
			Assert.False(doorButton.activeSelf);
			Assert.Equal(500f, comfort.currentPoints);

			Tap(horn);
			Assert.True(car.SoundController.CarHornSource.isPlaying);

			Tap(left);
			Assert.True(car.LeftBlinkers);
			// Turning the right blinker on is expected to switch the left one off; a second tap on
			// it switches the right one off.
			Tap(right);
			Assert.True(car.RightBlinkers);
			Assert.False(car.LeftBlinkers);
			Tap(right);
			Assert.False(car.RightBlinkers);

			int gear = car.Drivetrain.gear;
			Tap(gearUp);
			Assert.Equal(gear + 1, car.Drivetrain.gear);

			Tap(wiper);
			Assert.True(car.Wipers);
			Assert.True(wipers.GetBool("IsOn"));
			Assert.Equal(180f, wiperButton.transform.eulerAngles.z, 2);

			float power = car.Drivetrain.maxPower;
			Tap(sport);
			// Sport mode doubles the maximum power, and a second tap restores the value read
			// before it.
			Assert.Equal(power * 2f, car.Drivetrain.maxPower, 3);
			Tap(sport);
			Assert.Equal(power, car.Drivetrain.maxPower, 3);

			Tap(sirenSwitch);
			Assert.True(siren.light.activeSelf);
			Assert.True(siren.audio.isPlaying);
			Tap(sirenSwitch);
			Assert.False(siren.light.activeSelf);
			Assert.False(siren.audio.isPlaying);

			Tap(seatbelt);
			Assert.True(car.Seatbelts);
			Assert.True(comfort.SeatbeltBonusGranted);
			// The seatbelt bonus adds 40 and is granted only once; the second tap leaves the score
			// at 540.
			Assert.Equal(540f, comfort.currentPoints);
			Tap(seatbelt);
			Assert.Equal(540f, comfort.currentPoints);

			// The test shows the button and marks the doors open itself. The tap then closes them,
			// adds another 40 for 580, and hides the button again.
			doorButton.SetActive(true);
			doorButton.GetComponent<ChangeDoorCommand>().DoorsOpened = true;
			Tap(doors);
			Assert.False(doorButton.GetComponent<ChangeDoorCommand>().DoorsOpened);
			Assert.Equal(580f, comfort.currentPoints);
			Assert.False(doorButton.activeSelf);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
