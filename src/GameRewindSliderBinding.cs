/*
 * Binds a DragSlider to the GameStateRecorder singleton. While the recorder is rewinding, slider
 * values from 0 to 1 map linearly onto the recorded time span and are passed to SetTime. Entering
 * the rewinding state puts the slider at 1, the end of the recording.
 */
using UnityEngine;
using ParkingGame;

public class GameRewindSliderBinding : MonoBehaviour 
{
	public DragSlider slider;

	void Awake()
	{
		// The handlers are hooked up only if the recorder exists at Awake. Otherwise the slider is
		// left unbound.
		if (GameStateRecorder.Instance != null)
		{
			if (slider == null)
			{
				slider = GetComponent<DragSlider>();
			}

			slider.defaultValue = 1.0f;
			slider.ValueChanged += HandleValueChanged;
			GameStateRecorder.Instance.StateChanged += HandleStateChanged;
		}
	}

	void OnDestroy()
	{
		if (GameStateRecorder.Instance != null)
		{
			GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
		}

		if (slider != null)
		{
			slider.ValueChanged -= HandleValueChanged;
		}
	}

	void HandleStateChanged(GameStateRecorder.RecorderState state)
	{
		if (state == GameStateRecorder.RecorderState.Rewinding)
		{
			slider.SetValue(1);
		}
	}

	void HandleValueChanged(float sliderValue)
	{
		if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding)
		{
			var startValue = GameStateRecorder.Instance.recordingStartTime;
			var length = GameStateRecorder.Instance.recordingEndTime - GameStateRecorder.Instance.recordingStartTime;

			// Example: start 10 and end 30 with a slider value of 0.25 gives 10 + 20 * 0.25 = 15.
			GameStateRecorder.Instance.SetTime(startValue + length * sliderValue);
		}
	}
}
