/*
 * Activates its GameObject when the pad connection state matches stateWithPadConnected and
 * deactivates it otherwise. Awake sets the state from the current device count; after that only a
 * count of one after a connect or zero after a disconnect changes it.
 */
using InputManagement;
using UnityEngine;

public class ShowElementWithPadConnected : MonoBehaviour {

	public bool stateWithPadConnected;

	/// <summary>
	/// The handlers are removed only in OnDestroy, so they still run while the object is inactive
	/// and can reactivate it.
	/// </summary>
	private void Awake() {
		InputManager.DeviceConnected    += HandlePadConnected;
		InputManager.DeviceDisconnected += HandlePadDisconnected;

		SetState(InputManager.ConnectedDevices.Count != 0);
	}

	private void OnDestroy() {
		InputManager.DeviceConnected    -= HandlePadConnected;
		InputManager.DeviceDisconnected -= HandlePadDisconnected;
	}

	private void HandlePadConnected(IInputDevice inputDevice) {
		if (InputManager.ConnectedDevices.Count == 1) {
			SetState(true);
		}
	}

	private void HandlePadDisconnected(IInputDevice inputDevice) {
		if (InputManager.ConnectedDevices.Count == 0) {
			SetState(false);
		}
	}

	private void SetState(bool isPadConnected) {
		gameObject.SetActive(isPadConnected == stateWithPadConnected);
	}
}
