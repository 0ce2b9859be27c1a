/*
 * Holds one gamepad layout: axis names for the sticks, d-pad and analog triggers, flip flags for
 * each stick axis, KeyCode bindings for the buttons, and dead zones. By default, the d-pad
 * directions map to the arrow keys and L2 and R2 have no button binding.
 */
using UnityEngine;

public class PadInputMapping 
{
    public string padName = string.Empty;
    public string leftStickHorizontal = "joystickAxis1";
    public string leftStickVertical = "joystickAxis2";

    public bool flipHorizontalLeftStick = false;
    public bool flipVerticalLeftStick = false;

    public string rightStickHorizontal = "joystickAxis3";
    public string rightStickVertical = "joystickAxis4";

    public bool flipHorizontalRightStick = false;
    public bool flipVerticalRightStick = false;

    public string dPadHorizontal = "joystickAxis5";
    public string dPadVertical = "joystickAxis6";

    public string R2Analog = "joystickAxis12";
    public string L2Analog = "joystickAxis13";

    /// <summary>
    /// KeyCode.None marks a button with no binding. L2 and R2 default to it, while their analog
    /// input comes through the L2Analog and R2Analog axis names.
    /// </summary>
    public static readonly KeyCode KeycodeEmpty = KeyCode.None;

    public KeyCode leftStickButton = KeyCode.JoystickButton8;
    public KeyCode rightStickButton = KeyCode.JoystickButton9;

    public KeyCode dPadLeft = KeyCode.LeftArrow;
    public KeyCode dPadRight = KeyCode.RightArrow;
    public KeyCode dPadUp = KeyCode.UpArrow;
    public KeyCode dPadDown = KeyCode.DownArrow;

    public KeyCode pause = KeyCode.JoystickButton10;

    public KeyCode buttonA = KeyCode.JoystickButton0;
    public KeyCode buttonB = KeyCode.JoystickButton1;
    public KeyCode buttonX = KeyCode.JoystickButton2;
    public KeyCode buttonY = KeyCode.JoystickButton3;

    public KeyCode L1 = KeyCode.JoystickButton4;
    public KeyCode L2 = KeycodeEmpty;

    public KeyCode R1 = KeyCode.JoystickButton5;
    public KeyCode R2 = KeycodeEmpty;

    /// <summary>
    /// Both thresholds default to 0.05.
    /// </summary>
    public float dPadDeadZone = 0.05f;
    public float stickDeadZone = 0.05f;	   
}
