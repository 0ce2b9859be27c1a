/*
 * Checks that a sound switch and a steering-state control write their choices to PlayerPrefs and
 * read them back. The scene is built a second time after a player-loop reset and a prefs reload,
 * which stands in for a restart. Scene builds the audio manager and both controls in the same
 * order each time, and returns the sound switch for the state checks.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class PrefCommandTests : UiTest
	{
		/// <summary>
		/// The listener volume is static and global, so it is put back to full before the shared
		/// teardown runs, leaving later tests unaffected by this one.
		/// </summary>
		public override void Dispose()
		{
			AudioListener.volume = 1f;
			base.Dispose();
		}

		GameObject Scene()
		{
			// Two audio sources beside the manager; the object is activated only after all three
			// components are added.
			GameObject audio = Inactive("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioManager));
			audio.SetActive(true);
			GameObject sound = Touchable("SoundSwitch", new Vector3(-3f, 0f, 0f), new Vector3(2f, 1f, 0f), typeof(ObserverCollider), typeof(SwitchButton));
			sound.GetComponent<SwitchButton>().defaultState = true;
			sound.AddComponent<AudioSwitchButtonCommand>().pref = PrefNames.Sound;
			sound.SetActive(true);
			GameObject steering = Touchable("Steering", new Vector3(3f, 0f, 0f), new Vector3(4f, 1f, 0f), typeof(ObserverCollider), typeof(StateControll));
			steering.GetComponent<StateControll>().maxState = 2;
			steering.AddComponent<PrefStateControlCommand>().pref = PrefNamesInt.SteeringType;
			steering.SetActive(true);
			PlayerLoop.Frame();
			return sound;
		}

		[Fact]
		public void SwitchesStoreSoundAndStatePrefsAndShowThemAgainAfterARestart()
		{
			GuiCamera();
			GameObject sound = Scene();
			Assert.True(sound.GetComponent<SwitchButton>().State);

			Tap(new Vector3(-3f, 0f, 0f));
			// The steering collider is centred at x = 3 and is 4 wide, spanning 1 to 5, so a tap
			// at 4.5 lands on it; one tap is expected to store state 1.
			Tap(new Vector3(4.5f, 0f, 0f));

			Assert.Equal(0f, PlayerPrefs.GetFloat("Sound", 1f));
			Assert.Equal(0f, AudioManager.Instance.SoundVolume);
			Assert.Equal(1, PlayerPrefs.GetInt("SteeringType"));

			// Reset plus reload clears the scene but keeps the saved prefs, so the rebuilt
			// controls must take their state from storage rather than their defaults.
			PlayerLoop.Reset();
			PlayerPrefs.Reload();
			GuiCamera();
			sound = Scene();
			Assert.False(sound.GetComponent<SwitchButton>().State);
			Assert.Equal(0f, AudioManager.Instance.SoundVolume);
			Assert.Equal(1, Object.FindObjectOfType<StateControll>().State);
		}
	}
}
