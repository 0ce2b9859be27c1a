/*
 * A button that toggles the car camera between its real target and a separate helper transform
 * frozen at that target's pose, and sets the camera manager's locked state to match. When the
 * recorder enters Recording, a detached camera is reattached and the button is reset, and a game
 * restart resets the flag and the button.
 */
using UnityEngine;
using ParkingGame;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;

public class DisconnectCameraTargetCommand : MonoBehaviour
{
	private bool isConnected = true;
	
	public Button button;
	private float lastTime;
	private Vector3 tmpPosition;
	private Transform detachedTarget;
	private Transform lastTarget;
	void Awake()
	{
		// Setup runs only after application initialization; with no internet the object is
		// deactivated and never subscribes.
		if (ApplicationInitialization.IsInitialized)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				gameObject.SetActive(false);
				return;
			}
			Init();
		}
	}
	void Init()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameRestart += HandleGameRestarted;
		}
		if (button == null)
		{
			button = GetComponent<Button>();
		}
		button.ButtonUp += HandleButtonUp;
		GameStateRecorder.Instance.StateChanged += OnStateChange;
		detachedTarget = new GameObject("TMPDisconnectTarget").transform;
	}

	void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameRestart -= HandleGameRestarted;
		}
		if (button != null)
		{
			button.ButtonUp -= HandleButtonUp;
		}
		if (GameStateRecorder.Instance != null)
		{
			GameStateRecorder.Instance.StateChanged -= OnStateChange;
		}
	}


	private void HandleGameRestarted()
	{
		isConnected = true;
		button.buttonState = Button.ButtonState.Up;
	}

	void OnStateChange(GameStateRecorder.RecorderState state)
	{
		if (state == GameStateRecorder.RecorderState.Recording)
		{
			if (CameraSettingsManager.Instance.CarCamera.target == detachedTarget)
			{
				CameraSettingsManager.Instance.CarCamera.target = lastTarget;

				isConnected = true;
				button.buttonState = Button.ButtonState.Up;
			}
		}
	}

	private void HandleButtonUp(Button obj)
	{
		isConnected = !isConnected;
		CameraSettingsManager.Instance.isInLockedState = !isConnected;
		// The real target is remembered only while the camera is not already on the helper, so the
		// next toggle can restore it.
		if (CameraSettingsManager.Instance.CarCamera.target != detachedTarget)
		{
			lastTarget = CameraSettingsManager.Instance.CarCamera.target;
		}
		DisablePosition();
	}
	
	void DisablePosition()
	{
		// The helper takes the current target's pose before the switch; when reconnecting, the
		// current target is the helper itself, so this copy changes nothing.
		detachedTarget.position = CameraSettingsManager.Instance.CarCamera.target.position;
		detachedTarget.rotation = CameraSettingsManager.Instance.CarCamera.target.rotation;
		if (!isConnected)
		{
			CameraSettingsManager.Instance.CarCamera.target = detachedTarget;
		}
		else
		{
			CameraSettingsManager.Instance.CarCamera.target = lastTarget;
		}
		
	}
}
