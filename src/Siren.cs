/*
 * Drives a siren. Play turns on a light object and starts the audio, and when a material is set it
 * cycles the material's color between red and blue in a coroutine. Stop turns these off and starts
 * the material's reset. Instance finds a Siren in the scene on first use and caches it.
 */
using UnityEngine;
using System.Collections;

public class Siren : MonoBehaviour
{
	public GameObject light;
	public AudioSource audio;
	public Material signalLightMat;

	private float progress = 0;
	private static Siren instance;
	private bool isPlayingLight = true;
	private float durationTotal = 0.5f;

	/// <summary>
	/// Each color change spends 0.15 s blending and holds for the rest of durationTotal, about 0.35
	/// s.
	/// </summary>
	private float durationColorChange = 0.15f;

	private Color[] colors = { Color.red, new Color (0.1f, 0.2f, 1) };

	public static Siren Instance 
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType(typeof(Siren)) as Siren;
			}

			return instance;
		}
	}

	// Use this for initialization
	void Awake () 
	{
		if(signalLightMat)
		{
			signalLightMat.color = colors[0];
			signalLightMat.SetFloat("_Intensity", 0);
		}
	}

	public void Play()
	{
		if(signalLightMat)
		{
			StopCoroutine("StopLightMat");
			StartCoroutine("PlayLightMat");
		}

		if(light)
		{
			light.SetActive(true);
		}

		if(audio)
		{
			audio.Play();
		}
	}

	IEnumerator PlayLightMat()
	{
		signalLightMat.SetFloat("_Intensity", 0.4f);
		int destinationColor = 1;
		// Starting halfway through the blend makes the first change begin from an even mix of the
		// two colors.
		progress = durationColorChange / 2.0f;
		int startColor = 0;

		while (isPlayingLight)
		{
			signalLightMat.color = Color.Lerp (colors[startColor], colors[destinationColor], progress / durationColorChange);
			progress += Time.deltaTime;

			if(progress / durationColorChange >= 1)
			{
				while (progress < durationTotal)
				{
					progress += Time.deltaTime; 
					yield return 0;
				}

				destinationColor = (destinationColor + 1) % colors.Length;
				startColor = (startColor + 1) % colors.Length;
				// Subtracting keeps the overshoot instead of resetting to zero, so the timing does
				// not drift over many cycles.
				progress -= durationTotal;
			}

			yield return null;
		}
	}

	IEnumerator StopLightMat()
	{
		while (progress / durationTotal <= 0)
		{
			signalLightMat.color = Color.Lerp (signalLightMat.color, colors[colors.Length - 1], progress / durationColorChange);
			progress += Time.deltaTime; 
			yield return null;
		}

		// Leaves the material dark and red, the same state Awake sets up.
		signalLightMat.SetFloat("_Intensity", 0);
		signalLightMat.color = colors[0];
	}
	
	public void Stop()
	{
		if(signalLightMat)
		{
			StopCoroutine("PlayLightMat");
			StartCoroutine("StopLightMat");
		}

		if(light)
		{
			light.SetActive(false);
		}
		
		if(audio)
		{
			audio.Stop();
		}
	}
}
