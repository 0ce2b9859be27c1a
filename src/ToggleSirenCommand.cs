/*
 * Links a switch button to the siren: on plays it, off stops it, and a game restart sets the
 * button back to off.
 */
using ParkingGame.Gameplay;


public class ToggleSirenCommand : SwitchButtonCommand
{
	protected override void Awake()
	{
		base.Awake();

		GameManager.Instance.GameRestart += HandleGameRestart;
	}

	private void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameRestart -= HandleGameRestart;
		}
	}

	private void HandleGameRestart()
	{
		this.button.State = false;
	}

	protected override void HandleButtonStateChange(bool isOn, SwitchButton button)
	{
		base.HandleButtonStateChange(isOn, button);
		// With no siren instance, the button state still changes but no sound is played or
		// stopped.
		if (Siren.Instance != null)
		{
			if (isOn)
			{
				Siren.Instance.Play();
			}
			else
			{
				Siren.Instance.Stop();
			}
		}
	}
}
