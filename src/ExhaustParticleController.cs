/*
 * Scales an exhaust particle system with engine load. Each frame, rpm divided by maxPowerRPM,
 * times 1.2, becomes the target intensity, and that target is multiplied by 2.5 while throttle is
 * applied. The intensity sets the emission rate and the start-color alpha.
 */
using UnityEngine;

public class ExhaustParticleController : MonoBehaviour {

	public ParticleSystem particle;
	public Drivetrain drivetrain;

	float intensity = 0.2f;
	float newIntensity;

	float Intensity
	{
		get{ return intensity; }
		set{
			// Clamped to 0.1–1. For example, rpm at maxPowerRPM with throttle gives 3, which is
			// clamped to 1: emission 14 and full alpha.
			intensity = Mathf.Clamp (value, 0.1f, 1);
			if (particle != null) {
				particle.emissionRate = 14 * intensity;
				Color c = particle.startColor;
				c.a = intensity;
				particle.startColor = c;
			}
		}
	}

	// Use this for initialization
	void Start () {

		Intensity = 0.1f;
		
	}
	
	// Update is called once per frame
	void Update () {

		if (drivetrain != null) {
			newIntensity = drivetrain.rpm / drivetrain.maxPowerRPM * 1.2f;
			if (PlayerInput.Instance.Throttle != 0)
				newIntensity *= 2.5f;

			// Changes of 0.05 or less are ignored, so the particle settings are not rewritten on
			// small rpm jitter.
			if (Mathf.Abs (Intensity - newIntensity) > 0.05f)
				Intensity = newIntensity;
			
		}

	}

}
