/*
 * Swaps the view from whichever player camera is on (car or cab) to this object's camera, which
 * follows the vehicle and slows game time to 0.8. It swaps back after five seconds, on level load
 * or restart, on a crash result, or when the recorder starts rewinding. The camera it turned off
 * is kept in deactivatedCam so that deactivation can re-enable the same one. Start fetches cam, so
 * it must run before Update, and OnDestroy removes the handlers that Start subscribes.
 */
using System;
using ParkingGame;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;

public class ActionCameraController : MonoBehaviour
{
	public event Action ActionCamTriggered;
	public event Action ActionCamDisabled;

	public Camera cam;
	public Camera deactivatedCam;

	Vehicle car;

	float activationTime;
	float maxActiveDuration;

	public float minSpeedForActionCamTrigger;

	private static ActionCameraController instance;

	public static ActionCameraController Instance
	{
		get {
			if (instance == null) {
				// Found lazily on first access and then cached; stays null if no such component
				// exists in the scene.
				instance = FindObjectOfType(typeof(ActionCameraController)) as ActionCameraController;
			}

			return instance;
		}
	}

	private void Start()
	{
		cam = gameObject.GetComponent<Camera>();
		deactivatedCam = CameraSettingsManager.Instance.CarCamera.camera;
		HandleLevelReload();

		// Seconds the action camera stays on before Update switches back.
		maxActiveDuration = 5.0f;
		minSpeedForActionCamTrigger = 0f;

		if (GameManager.Instance)
		{
			GameManager.Instance.LevelLoaded += HandleLevelReload;
			GameManager.Instance.GameRestart += HandleLevelReload;
		}

		if (CrashHandling.Instance)
		{
			CrashHandling.Instance.ShouldGameEnd += HandleShouldGameEnd;
		}

		// Subscribed only if recording is enabled at the time Start runs.
		if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
		{
			GameStateRecorder.Instance.StateChanged += HandleStateChanged;
		}
	}

	void HandleStateChanged (GameStateRecorder.RecorderState state)
	{
		if (state == GameStateRecorder.RecorderState.Rewinding && cam.enabled)
			DisactivateActionCam (true);
	}

	void HandleShouldGameEnd (CrashHandling.CrashHandlingResult result)
	{
		if (cam.enabled) {
			DisactivateActionCam (result == CrashHandling.CrashHandlingResult.EndGame);
		}
	}

	private void Update()
	{
		if (cam.enabled)
		{
			if (car)
				transform.LookAt(car.gameObject.transform.position);

			// With activation at t=10 and a duration of 5, the switch back happens on the first
			// frame after t=15.
			if (Time.time - activationTime > maxActiveDuration)
			{
				DisactivateActionCam (false);
			}
		}
	}

	public void ActivateActionCam ()
	{
		if (CameraSettingsManager.Instance.CarCamera.camera.enabled)
		{
			deactivatedCam = CameraSettingsManager.Instance.CarCamera.camera;
		}

		// Checked after the car camera, so if both cameras are enabled, the cab camera is the one
		// restored later.
		if (CameraSettingsManager.Instance.CabCamera.GetComponent<Camera>().enabled)
		{
			deactivatedCam = CameraSettingsManager.Instance.CabCamera.GetComponent<Camera>();
		}

		deactivatedCam.enabled = false;
		cam.enabled = true;

		activationTime = Time.time;

		Time.timeScale = 0.8f;
	}

	public void DisactivateActionCam (bool gameEnded)
	{
		deactivatedCam.enabled = true;
		cam.enabled = false;

		// When the game has ended, the slowed time scale is left as it is.
		if (!gameEnded)
			Time.timeScale = 1;
	}

	public void ResetTimeScale ()
	{
	}

	public void HandleLevelReload()
	{
		car = GameManager.Instance.Vehicle;
		if (cam.enabled)
		{
			DisactivateActionCam (false);
		}
	}

	private void OnDestroy()
	{
		if (GameManager.Instance)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelReload;
			GameManager.Instance.GameRestart -= HandleLevelReload;
		}

		if (CrashHandling.Instance)
		{
			CrashHandling.Instance.ShouldGameEnd -= HandleShouldGameEnd;
		}
		if (GameStateRecorder.Instance != null)
		{
			GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
		}
	}

	private void OnActionCamTriggered()
	{
		if (ActionCamTriggered != null)
		{
			ActionCamTriggered();
		}
	}

	private void OnActionCamDisabled()
	{
		if (ActionCamDisabled != null)
		{
			ActionCamDisabled();
		}
	}
}
