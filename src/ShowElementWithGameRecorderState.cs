/*
 * Shows its GameObject only while the game state recorder is in stateEnabled. When recording is
 * enabled it follows StateChanged events. With no recorder or recording off, the state is treated
 * as Idle once at Start.
 */
using UnityEngine;
using ParkingGame;

public class ShowElementWithGameRecorderState : MonoBehaviour
{
    public GameStateRecorder.RecorderState stateEnabled;

    // Use this for initialization
    void Start()
    {
		if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled == true) {
			GameStateRecorder.Instance.StateChanged += this.HandleStateChanged;
			this.SetState();
		} else {
			this.SetState(GameStateRecorder.RecorderState.Idle);
		}
    }

    void OnDestroy() {
		if (GameStateRecorder.Instance != null) {
			GameStateRecorder.Instance.StateChanged -= this.HandleStateChanged;
		}
    }

	void HandleStateChanged(GameStateRecorder.RecorderState state) {
		SetState(state);
	}

	void SetState() {
		if (GameStateRecorder.Instance != null) {
			SetState(GameStateRecorder.Instance.State);
		}
	}

    private void SetState(GameStateRecorder.RecorderState elementState)
    {
        // Deactivating the object does not end the StateChanged subscription, which is removed
        // only in OnDestroy, so a hidden element can become visible again.
        gameObject.SetActive(elementState == this.stateEnabled);
    }
}
