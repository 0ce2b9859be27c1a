// Stand-in for the Unity engine: audio sources, clips and the listener, holding their values; nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			if (clip != null) isPlaying = true;
		}

		public void Stop() { isPlaying = false; }

		/// <summary>A one-shot sound; it is counted, not heard.</summary>
		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) OneShotsPlayed++;
		}

		/// <summary>Host: how many one-shot sounds were played.</summary>
		public int OneShotsPlayed { get; private set; }
	}

	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
