/*
 * Each frame reads the active device's left stick X into the inherited Value, falling back to the
 * D-pad X whenever the stick reads exactly zero.
 */
using UnityEngine;

public class ControllerSteer : InputControll {

	float input;

	void Update () {
		if (InputManagement.InputManager.ActiveDevice != null) {
			if (InputManagement.InputManager.ActiveDevice.LeftStickX != 0f) {
				input = InputManagement.InputManager.ActiveDevice.LeftStickX;
			}
			else  {
				input = InputManagement.InputManager.ActiveDevice.DPadX;
			}
		}
		if (Value != input) {
			Value = input;
		}
	}
}
