/// <summary>
/// Plays this object's sound each time the Button on the same GameObject is pressed down.
/// </summary>
public class ButtonSound : ObjectSound
{
	private Button button;

	protected void Awake()
	{
		button = GetComponent<Button>();
		if (button != null)
		{
			button.ButtonDown += HandleButtonDown;
		}
	}

	private void HandleButtonDown(Button button)
	{
		Play();
	}
}
