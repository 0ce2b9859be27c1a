/*
 * Reads throttle from the active controller each frame: the right trigger's analog value, or full
 * throttle when the trigger reads 0 but Action1 or the right bumper is pressed.
 */
using UnityEngine;
using InputManagement;

public class ControllerThrottle : InputControll
{
	private float input;

	void Update()
	{
		if(InputManager.ActiveDevice == null) 
		{
			return;
		}

		input = InputManager.ActiveDevice.RightTrigger;
		if (input == 0.0f)
		{
			if ((InputManager.ActiveDevice.Action1 > 0.0f) || (InputManager.ActiveDevice.RightBumper > 0.0f))
			{
				input = 1.0f;
			}
			else
			{
				input = 0.0f;
			}
		}

		if (Value != input)
		{
			Value = input;
		}
	}
}
