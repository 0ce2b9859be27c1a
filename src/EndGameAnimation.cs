/*
 * Plays a short end-of-level camera sweep. Play ramps game time down toward a low scale, switches
 * to the outside camera and aims it at the vehicle's center sensor. Update then orbits, pulls back
 * and tilts the camera using real time, so the slowed time scale does not slow the sweep. The
 * sweep ends after a fixed real-time limit, on a touch release over this object's collider, or on
 * a key press, and the earlier time scale is restored. EndAnimation calls Stop while the sweep is
 * still running, so every ending raises AnimationCanceled and then AnimationFinished.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class EndGameAnimation : MonoBehaviour
{
	private float animationPitchChange = 6.0f;
	private float animationYawChange = 15.0f;
	private float animationDistanceChange = 6.0f;
	private float finishAnimationTimeLimit = 1.5f;
	private float animationRequiredTimeScale = 0.2f;
	/// <summary>
	/// Fraction of the time limit spent ramping the scale down: 1.5 × 0.2 gives a 0.3-second ramp
	/// to 0.2.
	/// </summary>
	private float animationTimeScaleReductionTimeMultiplier = 0.2f;

	private CarCameras carCamera;
	private float finishAnimationStartTime = 0;
	private bool animate = false;
	private float startingCameraValue = 0;
	private float lastTime = 0;
	private float preAnimationTimeScale = 1.0f;
	private bool wasAnyKeyDown;

	public bool IsPlaying
	{
		get
		{
			return animate;
		}
	}
	public bool IsPaused
	{
		get;
		private set;
	}

	public event System.Action AnimationStarted;
	public event System.Action AnimationFinished;
	public event System.Action AnimationCanceled;

	private void Start ()
	{
		carCamera = ParkingGame.Cameras.CameraSettingsManager.Instance.CarCamera;

		this.GetComponent<ObserverCollider>().TouchUp += HandleTouchUp;
		ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
	}

	private void HandleLevelLoaded ()
	{
		// The collider captures touches only while the sweep plays: it is turned off on each level
		// load and turned on again by Play.
		this.GetComponent<Collider>().enabled = false;
	}

	private void HandleTouchUp (ObserverTouch touch)
	{
		if (animate)
		{
			EndAnimation ();
		}
	}

	public void Play ()
	{
		wasAnyKeyDown = false;
		lastTime = Time.realtimeSinceStartup;
		// Saved before the ramp coroutine lerps from it, and restored when the sweep ends or is
		// stopped.
		preAnimationTimeScale = Time.timeScale;
		finishAnimationStartTime = Time.realtimeSinceStartup;
		StartCoroutine ("ReduceTimeScale", finishAnimationTimeLimit*animationTimeScaleReductionTimeMultiplier);
		ParkingGame.Cameras.CameraSettingsManager.Instance.ChangeCameraType (ParkingGame.Cameras.CameraType.Outside);
		this.GetComponent<Collider>().enabled = true;
		animate = true;
		// The sensor at the center position is the preferred target; the vehicle's transform is
		// used when there is none.
		CarProximitySensor sensor = ParkingGame.Gameplay.GameManager.Instance.Vehicle.Sensors.Where (x => x.relativePosition == ParkingGame.Cameras.RelativeCameraPosition.Center).FirstOrDefault ();

		if (sensor != null)
		{
			carCamera.target = sensor.transform;
		}
		else if(ParkingGame.Gameplay.GameManager.Instance.Vehicle != null)
		{
			carCamera.target = ParkingGame.Gameplay.GameManager.Instance.Vehicle.transform;
		}

		OnAnimationStarted ();
	}

	private void EndAnimation ()
	{
		Stop ();
		this.GetComponent<Collider>().enabled = false;
		StopCoroutine("ReduceTimeScale");
		Time.timeScale = preAnimationTimeScale;
		OnAnimationFinished ();
	}

	public void Stop ()
	{
		if (animate)
		{
			StopCoroutine ("ReduceTimeScale");
			Time.timeScale = preAnimationTimeScale;
			OnAnimationCanceled ();
			animate = false;
		}

		lastTime = Time.realtimeSinceStartup;
	}

	public void Pause (bool pauseState)
	{
		IsPaused = pauseState;
	}

	private void Update ()
	{
		if (animate && !IsPaused)
		{
			// Real time keeps the sweep speed independent of the reduced time scale. For example,
			// a 0.1 s frame adds 1.5 to the yaw and 0.6 to the distance.
			float deltaTime = Time.realtimeSinceStartup - lastTime;
			carCamera.yawAngle += animationYawChange * deltaTime;
			carCamera.distance += animationDistanceChange * deltaTime;
			carCamera.pitchAngle += animationPitchChange * deltaTime;

			if (Time.realtimeSinceStartup - finishAnimationStartTime > finishAnimationTimeLimit && animate)
			{
				EndAnimation ();
			}

			lastTime = Time.realtimeSinceStartup;
			// A key press seen in one frame ends the sweep on the next unpaused frame.
			if (wasAnyKeyDown)
			{
				wasAnyKeyDown = false;
				EndAnimation ();
			}

			if (Input.anyKeyDown)
			{
				wasAnyKeyDown = true;
			}
		}
	}

	private IEnumerator ReduceTimeScale (float timeScaleReductionDuration)
	{
		float startTime = Time.realtimeSinceStartup;
		float elapsed = 0;

		// A zero or negative duration leaves the time scale unchanged.
		if (timeScaleReductionDuration > 0)
		{
			while (elapsed < timeScaleReductionDuration)
			{
				Time.timeScale = Mathf.Lerp (preAnimationTimeScale, animationRequiredTimeScale, elapsed/timeScaleReductionDuration);
				yield return null;
				elapsed = Time.realtimeSinceStartup - startTime;
			}

			Time.timeScale = animationRequiredTimeScale;
		}
	}

	public void OnAnimationStarted ()
	{
		if (AnimationStarted != null)
		{
			AnimationStarted ();
		}
	}

	public void OnAnimationFinished ()
	{
		if (AnimationFinished != null)
		{
			AnimationFinished ();
		}
	}

	public void OnAnimationCanceled()
	{
		if (AnimationCanceled != null)
		{
			AnimationCanceled ();
		}
	}
}
