/*
 * Plays menu or game music on the first AudioSource of this object and rotates sound effects
 * through the other sources, loading clips from Resources and caching them by path. Sound effects
 * follow the global listener volume, while the music source ignores it and keeps its own volume.
 * Both volumes come from remote prefs in Awake. Pausing fades the listener down in a real-time
 * coroutine before pausing it, and unpausing cancels any fade still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
	private float defaultSoundVolume = 1f;
	public float pauseFadeTime = 0.5f;
	bool isPausing;
	private bool isPaused;
	private bool pause;

	private Dictionary<string, AudioClip> resources = new Dictionary<string, AudioClip>();
	private Dictionary<Sound, string> resourcePaths = new Dictionary<Sound, string>()
	{
		{Sound.EngineStart, "Audio/Sound/Car/engine-start"},
		{Sound.EngineStop, "Audio/Sound/Car/engine-stop"},
	
		{Sound.Button, "Audio/Sound/GUI/button"},
		{Sound.Vroom, "Audio/Sound/GUI/vroom"},

		{Sound.Fail, "Audio/Sound/GUI/fail"},
		{Sound.Highscore, "Audio/Sound/GUI/highscore"},
		{Sound.Lowscore, "Audio/Sound/GUI/score"},
		{Sound.Star1, "Audio/Sound/GUI/star1"},
		{Sound.Star2, "Audio/Sound/GUI/star2"},
		{Sound.Star3, "Audio/Sound/GUI/star3"},
		{Sound.Star4, "Audio/Sound/GUI/star4"},
		{Sound.Unlock, "Audio/Sound/GUI/unlock"},
		{Sound.Bong, "Audio/Sound/GUI/bong"},
		{Sound.Proximity, "Audio/Sound/HUD/proximityBeep"},

		{Sound.MineExplode, "Audio/Sound/Mine/explosion"},
		{Sound.Coins, "Audio/Sound/GUI/Coins"},
	};

    private float soundVolume;
	private float musicVolume;

    public float SoundVolume 
    { 
        get
        {
            return soundVolume;
        }
        set 
        {
            // Sound volume is the listener's global volume, so it scales every source except the
            // music source, which ignores listener volume. The stored value is the clamped one.
            AudioListener.volume = Mathf.Clamp01(value);
            soundVolume = AudioListener.volume;
        } 
    }

    public float MusicVolume 
    { 
        get
        {
            return musicVolume;
        }
        set 
        { 
            musicVolume = value;
            UpdateMusicVolume();
        } 
    }
	
	public bool Pause
	{
		get
		{
			return pause;
		}
		set
		{
			// A pause request does nothing while already paused or fading, because isPaused is set
			// before the fade ends. With sound at zero there is nothing to fade, so the listener
			// pauses at once.
			if (value && !isPaused && !isPausing)
			{
				isPaused = true;
				if (SoundVolume > 0.0f)
				{
					isPausing = true;
					StartCoroutine("PauseAudio");
				}
				else
				{
					pause = true;
					AudioListener.pause = true;
				}	
			}
			else if (!value)
			{
				// Unpausing stops a running fade and puts back the listener volume that the fade
				// was lowering.
				if (isPausing)
				{
					StopCoroutine("PauseAudio");
					isPausing = false;
				}

				AudioListener.volume = SoundVolume;
				AudioListener.pause = value;
				isPaused = false;
				pause = false;
			}
		}
	}

	private string[] music = {"Audio/Music/menu", "Audio/Music/game"};

	private AudioSource[] sources;
    private int last = 1;

    private static AudioManager instance;

	public static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				// The instance is looked up in the scene on first access and then cached.
				instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
			}
			
			return instance;
		}
	}
	
	void Awake()
	{
		AudioListener.pause = false;
		LoadPrefs();
		
		sources = GetComponents<AudioSource>();
		
		// The audio object is placed at the camera's position, now or when the camera loads.
		if (PlacementManager.Instance.Cam != null)
		{
			transform.position = PlacementManager.Instance.Cam.transform.position;
		}
		else
		{
			PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
		}

		// Source 0 is the music source, and ignoring listener volume keeps the music level
		// separate from the sound volume setting.
		sources[0].ignoreListenerVolume = true;
	}

	void Start()
	{
		StartMusic();
    }

    void OnDestroy()
    {
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
    }

	void HandleCameraLoaded()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		transform.position = PlacementManager.Instance.Cam.transform.position;
	}

	IEnumerator PauseAudio()
	{
		var startTime = Time.realtimeSinceStartup;
		float currentDuration;

		do
		{
			currentDuration = Time.realtimeSinceStartup - startTime;
			// Each frame lerps from the already lowered volume, so the fade drops quickly and then
			// eases off. Real time keeps the fade running when the time scale is zero.
			AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0.0f, currentDuration / pauseFadeTime);
			yield return null;
		} while (currentDuration < pauseFadeTime);

		AudioListener.volume = 0.0f;
		AudioListener.pause = true;
		yield return null;

		// The pause holds across a frame, and then the volume goes back to SoundVolume so the
		// listener resumes at its normal level.
		AudioListener.pause = true;
		AudioListener.volume = SoundVolume;

		pause = true;
		isPausing = false;
		isPaused = true;
	}
	
	/// <summary>
	/// Reaches the same end state as a finished fade, without waiting.
	/// </summary>
	public void PauseImmediate()
	{
		if (isPausing)
		{
			StopCoroutine("PauseAudio");
			isPausing = false;
		}

		pause = true;
		AudioListener.pause=true;
		AudioListener.volume = SoundVolume;
	}

    public void ChangeVolume(PrefNames pref, float value)
    {
        switch (pref)
        {
            case PrefNames.Sound:
                SoundVolume = value;
				break;

            case PrefNames.Music:
                MusicVolume = value;
				break;
        }
    }

    void UpdateMusicVolume()
    {
        sources[0].volume = MusicVolume;
    }
	
	void StartMusic()
	{
		if (UnitySceneManager.CurrentSceneName == UnitySceneManager.MenuSceneName)
		{
			PlayMusic(music[0]);
		}
		else
		{
			PlayMusic(music[1]);
		}
	}
	
	void LoadPrefs()
	{
		// Both volumes default to 1 when the remote prefs hold no value.
		soundVolume = PluginAgents.RemotePrefsAgent.GetFloat(PrefNames.Sound.ToString(), defaultSoundVolume);
		musicVolume = PluginAgents.RemotePrefsAgent.GetFloat(PrefNames.Music.ToString(), defaultSoundVolume);
	}

	public void PlayOneShot(Sound sound)
	{
        // At zero sound volume nothing plays and the source index does not advance.
        if (SoundVolume == 0.0f) return;

        LoadAudioResource(resourcePaths[sound]);

		sources[last].volume = SoundVolume;
		sources[last].clip = resources[resourcePaths[sound]];
		Play(sources[last]);

		ChangeSourceIndex();
	}
	
	public void Play(Sound sound)
	{
		Play(sound, true);
	}

	public void Play(Sound sound, bool ignorePause)
	{
		string source;
		// A sound with no entry in resourcePaths is skipped without playing.
		if (resourcePaths.TryGetValue(sound, out source))
		{
			Play(resourcePaths[sound], ignorePause);
		}
	}
	
	void Play(string resourcePath, bool ignorePause)
	{
		if (!resources.ContainsKey(resourcePath))
		{
			resources[resourcePath] = Resources.Load(resourcePath) as AudioClip;
		}

		Play(resources[resourcePath], ignorePause);
	}

	public void Play(AudioClip clip)
	{
		Play(clip, true);
	}

	public void Play(AudioClip clip, bool ignorePause)
	{
        if (SoundVolume == 0.0f) return;

		sources[last].volume = SoundVolume;
		sources[last].clip = clip;

		Play(sources[last], ignorePause);

		ChangeSourceIndex();
	}
	
	public void Play(AudioSource source)
	{
		Play(source, true);
	}

	public void Play(AudioSource source, bool ignorePause)
	{
        if (SoundVolume == 0.0f) return;

		// With ignorePause true, the source keeps playing while the listener is paused.
		source.ignoreListenerPause = ignorePause;
		source.Play();
	}
	
	void ChangeSourceIndex()
	{
		// Cycles through indices 1..Length-1 and never reaches the music source at 0. With 4
		// sources: 1 → 2 → 3 → 1. A single source would divide by zero.
		last = last % (sources.Length - 1) + 1;
	}
	
	void PlayMusic(string path)
	{
		// Music is loaded from Resources on each call and is not stored in the clip cache.
		sources[0].clip = Resources.Load(path) as AudioClip;
		sources[0].volume = MusicVolume;
		sources[0].loop = true;
		sources[0].Play();
	}
	
	void StopMusic()
	{
		sources[0].Stop();
	}

	void LoadAudioResource(string resourcePath)
	{
		if (!resources.ContainsKey(resourcePath))
		{
			resources[resourcePath] = Resources.Load(resourcePath) as AudioClip;
		}
	}
}
