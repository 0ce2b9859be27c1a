// Stand-in for the vehicle-physics package: the car's sound controller holds the horn source and the pitch factor; engine sounds are not synthesised.
using UnityEngine;

public class SoundController : MonoBehaviour
{
	public AudioSource CarHornSource;
	public float engineThrottlePitchFactor = 1f;

	void Awake()
	{
		if (CarHornSource == null)
		{
			CarHornSource = gameObject.AddComponent<AudioSource>();
		}
	}

	/// <summary>Stops the car's sounds when the engine stops.</summary>
	public void Finish()
	{
		if (CarHornSource != null)
		{
			CarHornSource.Stop();
		}
	}

	public void ClearAudio()
	{
		if (CarHornSource != null)
		{
			CarHornSource.Stop();
		}
	}
}
