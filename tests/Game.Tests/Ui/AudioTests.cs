/*
 * UI tests that run the audio manager and the music preference slider through a simulated player
 * loop. They check that the volumes come from saved preferences, that pausing fades the global
 * listener before it pauses, and that a slider's stored value is read back after a simulated
 * restart.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class AudioTests : UiTest
	{
		public override void Dispose()
		{
			// The listener volume and pause flag are static, and the pause test leaves them
			// changed, so they are restored before the base teardown to keep them from carrying
			// into the next test.
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			base.Dispose();
		}

		/// <summary>
		/// Registers a named clip under the given resource path, so code that loads that path gets
		/// this exact instance and the asserts can use Assert.Same.
		/// </summary>
		static AudioClip Clip(string path)
		{
			AudioClip clip = new AudioClip();
			clip.name = path;
			Resources.Register(path, clip);
			return clip;
		}

		[Fact]
		public void AudioManagerPlaysMusicAndSoundsAtTheSavedVolumesAndFadesOutOnPause()
		{
			// Seeds the saved volumes before the manager wakes: 0.5 for sounds and 0.25 for music,
			// which the source volumes are then expected to match.
			PluginAgents.RemotePrefsAgent.SetFloat("Sound", 0.5f);
			PluginAgents.RemotePrefsAgent.SetFloat("Music", 0.25f);
			Clip("Audio/Music/menu");
			AudioClip game = Clip("Audio/Music/game");
			AudioClip button = Clip("Audio/Sound/GUI/button");
			// The asserts treat source 0 as the looping music source and source 1 as the
			// sound-effect source.
			GameObject go = Inactive("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioManager));
			go.SetActive(true);
			PlayerLoop.Frame();
			AudioSource[] sources = go.GetComponents<AudioSource>();

			Assert.Same(game, sources[0].clip);
			Assert.True(sources[0].isPlaying && sources[0].loop);
			Assert.Equal(0.25f, sources[0].volume);

			AudioManager.Instance.Play(Sound.Button);
			Assert.Same(button, sources[1].clip);
			Assert.Equal(0.5f, sources[1].volume);
			Assert.True(sources[1].isPlaying);

			// Sound is raised to 0.8 before pausing, so once the fade ends the listener volume is
			// expected to be 0.8, not 0.5.
			AudioManager.Instance.ChangeVolume(PrefNames.Sound, 0.8f);
			AudioManager.Instance.Pause = true;
			// After three frames the volume must lie strictly between 0.01 and 0.79 and pause must
			// still be off, which shows a gradual fade; after 0.7 more seconds pause is on.
			PlayerLoop.Frames(3);
			Assert.InRange(AudioListener.volume, 0.01f, 0.79f);
			Assert.False(AudioListener.pause);
			PlayerLoop.Seconds(0.7f);
			Assert.True(AudioListener.pause);
			Assert.Equal(0.8f, AudioListener.volume);

			// Unpausing is expected to clear the listener pause at once, without running any
			// frames.
			AudioManager.Instance.Pause = false;
			Assert.False(AudioListener.pause);
		}

		[Fact]
		public void PrefSliderStoresTheElementsBarValueAndShowsItAfterARestart()
		{
			GuiCamera();
			GameObject bar = BuildMusicBar();
			PlayerLoop.Frame();
			// With no music value set in this test, both the bar and the stored pref are expected
			// to read 0.5 after the first frame.
			Assert.Equal(0.5f, bar.GetComponent<ElementsBar>().Value);
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("Music"));

			// The four elements sit at x −1.5, −0.5, 0.5 and 1.5, so a tap at 0.7 falls nearest
			// the third element, and the expected 0.75 is three of four.
			Tap(new Vector3(0.7f, 0f, 0f));
			Assert.Equal(0.75f, PlayerPrefs.GetFloat("Music"));

			// Reset and Reload simulate a restart: the bar is rebuilt from scratch and must read
			// 0.75 from the reloaded prefs, which lights the first three of four elements.
			PlayerLoop.Reset();
			PlayerPrefs.Reload();
			bar = BuildMusicBar();
			PlayerLoop.Frame();
			Assert.Equal(0.75f, bar.GetComponent<ElementsBar>().Value);
			Assert.Equal(new[] { true, true, true, false }, System.Array.ConvertAll(bar.GetComponent<ElementsBar>().elements, e => e.activeSelf));
		}

		/// <summary>
		/// Builds a 4-by-1 touchable bar bound to the music pref, with four children one unit
		/// apart, and activates it only after the elements array is assigned.
		/// </summary>
		GameObject BuildMusicBar()
		{
			GameObject go = Touchable("MusicBar", Vector3.zero, new Vector3(4f, 1f, 0f), typeof(ObserverCollider), typeof(ElementsBar), typeof(PrefSlider));
			go.GetComponent<PrefSlider>().pref = PrefNames.Music;
			GameObject[] elements = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				elements[i] = new GameObject("Bar" + i);
				elements[i].transform.parent = go.transform;
				elements[i].transform.localPosition = new Vector3(i - 1.5f, 0f, 0f);
			}
			go.GetComponent<ElementsBar>().elements = elements;
			go.SetActive(true);
			return go;
		}
	}
}
