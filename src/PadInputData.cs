/*
 * Polls one gamepad each time MyUpdate is called and exposes its sticks, triggers, d-pad and
 * buttons as public fields. The constructor builds a table of known pad mappings. On the first
 * update of a connected pad, the first mapping whose name appears in padName is chosen, or a
 * default mapping if none matches. Later updates read axes through that mapping, flip and
 * dead-zone the sticks, and set two flags per button. The held flag mirrors the button, and the
 * Press flag is true only on the update where the button goes down.
 */
using System;
using UnityEngine;

public class PadInputData
{
	public bool padConnected = false;
	/// <summary>
	/// Matched case-insensitively on the first update of a connected pad. Set it before then,
	/// because the chosen mapping is kept afterwards.
	/// </summary>
	public string padName = "NONE";
	/// <summary>
	/// -1 marks no device: padConnected then stays false and MyUpdate does nothing.
	/// </summary>
	public int deviceID = -1;
	/// <summary>
	/// Stays null until the first update of a connected pad picks a mapping.
	/// </summary>
	public PadInputMapping mapping = null;
	public PadInputMapping[] padMappings;
	
	public Vector2 leftStick = Vector2.zero;
	public Vector2 rightStick = Vector2.zero;
	public Vector2 dPadAxis = Vector2.zero;
	
	public bool leftStickButton = false;
	public bool rightStickButton = false;
	
	public bool dPadLeft = false;
	public bool dPadRight = false;
	public bool dPadUp = false;
	public bool dPadDown = false;
	
	public bool pause = false;
	
	public bool buttonA = false;
	public bool buttonB = false;
	public bool buttonX = false;
	public bool buttonY = false;
	
	public bool L1 = false;
	public float L2Analog = 0;
	public bool L2 = false;
	
	public bool R1 = false;
	public float R2Analog = 0;
	public bool R2 = false;
	
	/// <summary>
	/// Each Press flag is true only on the update where its held flag changes from false to true.
	/// </summary>
	public bool dPadLeftPress = false;
	public bool dPadRightPress = false;
	public bool dPadUpPress = false;
	public bool dPadDownPress = false;
	
	public bool pausePress = false;
	
	public bool buttonAPress = false;
	public bool buttonBPress = false;
	public bool buttonXPress = false;
	public bool buttonYPress = false;
	
	public bool leftStickButtonPress = false;
	public bool rightStickButtonPress = false;
	
	public bool L1Press = false;
	public bool L2Press = false;
	
	public bool R1Press = false;
	public bool R2Press = false;
	
	/// <summary>
	/// SetMapping sets each to -1 when the mapping flips that axis, and the raw stick value is
	/// multiplied by it.
	/// </summary>
	private int flipHorizontalRightMultiplier = 1;
	private int flipHorizontalLeftMultiplier = 1;
	private int flipVerticalRightMultiplier = 1;
	private int flipVerticalLeftMultiplier = 1;

	public PadInputData(int deviceID)
	{
		this.deviceID = deviceID;
		if(deviceID == -1)
		{
			padConnected = false;
		}
		else 
		{
			padConnected = true;
		}
		InitPadMapping();
	}
	
	public void MyUpdate()
	{
		if(padConnected)
		{
			if(mapping == null)
			{
				// The update that picks the mapping reads no input, so input values start on the
				// next call.
				DetectActiveControllerMapping();
			}
			else 
			{
				leftStick.x = (flipHorizontalLeftMultiplier * Input.GetAxis(mapping.leftStickHorizontal));
				leftStick.y = (flipVerticalLeftMultiplier * Input.GetAxis(mapping.leftStickVertical));
				ApplyStickDeadzone(ref leftStick);
				
				rightStick.x = (flipHorizontalRightMultiplier * Input.GetAxis(mapping.rightStickHorizontal));
				rightStick.y = (flipVerticalRightMultiplier * Input.GetAxis(mapping.rightStickVertical));
				ApplyStickDeadzone(ref rightStick);
				
				R2Analog = Input.GetAxis(mapping.R2Analog);
				L2Analog = Input.GetAxis(mapping.L2Analog);
				
				// Press flags must be computed before the held flags below are overwritten,
				// because they compare current input with the previous update's held state. For
				// example, A down now and not before gives buttonAPress true; on the next update
				// buttonA is already true, so buttonAPress turns false while A stays down.
				dPadLeftPress = GetDpadStateSmaller(mapping.dPadLeft, mapping.dPadHorizontal) && !dPadLeft;			
				dPadRightPress = GetDpadStateGreater(mapping.dPadRight, mapping.dPadHorizontal) && !dPadRight;			
				dPadUpPress = GetDpadStateGreater(mapping.dPadUp, mapping.dPadVertical) && !dPadUp;			
				dPadDownPress = GetDpadStateSmaller(mapping.dPadDown, mapping.dPadVertical) && !dPadDown;		
				
				leftStickButtonPress = Input.GetKey(mapping.leftStickButton) && !leftStickButton;
				rightStickButtonPress = Input.GetKey(mapping.rightStickButton) && !rightStickButton;
				
				buttonAPress = Input.GetKey(mapping.buttonA) && !buttonA;
				buttonBPress = Input.GetKey(mapping.buttonB) && !buttonB;
				buttonXPress = Input.GetKey(mapping.buttonX) && !buttonX;
				buttonYPress = Input.GetKey(mapping.buttonY) && !buttonY;
				
				L1Press = Input.GetKey(mapping.L1) && !L1;
				L2Press = Input.GetKey(mapping.L2) && !L2;
				R1Press = Input.GetKey(mapping.R1) && !R1;
				R2Press = Input.GetKey(mapping.R2) && !R2;
				
				pausePress = Input.GetKey(mapping.pause) && !pause;
				
				dPadLeft = GetDpadStateSmaller(mapping.dPadLeft, mapping.dPadHorizontal);			
				dPadRight = GetDpadStateGreater(mapping.dPadRight, mapping.dPadHorizontal);			
				dPadUp = GetDpadStateGreater(mapping.dPadUp, mapping.dPadVertical);				
				dPadDown = GetDpadStateSmaller(mapping.dPadDown, mapping.dPadVertical);				
				
				// Each boolean becomes 0 or 1, so each axis is -1, 0 or 1; left and right held
				// together cancel to 0.
				dPadAxis.x = -Convert.ToInt32(dPadLeft) + Convert.ToInt32(dPadRight);
				dPadAxis.y = -Convert.ToInt32(dPadDown) + Convert.ToInt32(dPadUp);
				
				leftStickButton = Input.GetKey(mapping.leftStickButton);
				rightStickButton = Input.GetKey(mapping.rightStickButton);
				
				buttonA = Input.GetKey(mapping.buttonA);
				buttonB = Input.GetKey(mapping.buttonB);
				buttonX = Input.GetKey(mapping.buttonX);
				buttonY = Input.GetKey(mapping.buttonY);
				
				L1 = Input.GetKey(mapping.L1);
				L2 = Input.GetKey(mapping.L2);
				R1 = Input.GetKey(mapping.R1);
				R2 = Input.GetKey(mapping.R2);
				
				pause = Input.GetKey(mapping.pause);
			}
		}
	}
	
	private bool GetDpadStateGreater(KeyCode dpadKey, string dpadAxis)
	{
		// A direction counts as held if its key is down or the axis passes the mapping's d-pad
		// dead zone on the positive side; right and up use this check.
		return (Input.GetKey(dpadKey) || Input.GetAxis(dpadAxis) > mapping.dPadDeadZone);
	}
	
	private bool GetDpadStateSmaller(KeyCode dpadKey, string dpadAxis)
	{
		// Mirror of the check above for left and down, using the negative side of the axis.
		return (Input.GetKey(dpadKey) || Input.GetAxis(dpadAxis) < -mapping.dPadDeadZone);
	}
	
	private void ApplyStickDeadzone(ref Vector2 stickInput)
	{
		// Each component is zeroed separately, so a small x is cut while a large y is kept. With a
		// dead zone of 0.2, (0.1, 0.9) becomes (0, 0.9).
		for(int i=0; i<2; i++)
		{
			if(Mathf.Abs(stickInput[i]) < mapping.stickDeadZone)
			{
				stickInput[i] = 0;
			}
		}
	}
	
	private void DetectActiveControllerMapping()
	{
		// The first entry whose name is contained in padName wins, so table order decides when
		// more than one matches.
		for(int i=0; i<padMappings.Length; i++)
		{
			if(padName.ToLower().Contains(padMappings[i].padName.ToLower()))
			{
				SetMapping(padMappings[i]);
				return;
			}
		}
		// With no match, a fresh default PadInputMapping is used, so mapping is set after every
		// call.
		SetMapping(new PadInputMapping());
	}
	
	private void SetMapping(PadInputMapping padMapping)
	{
		// All four multipliers are rewritten, so no flip carries over from an earlier mapping.
		mapping = padMapping;
		
		if(mapping.flipHorizontalLeftStick)
		{
			flipHorizontalLeftMultiplier = -1;
		} 
		else 
		{
			flipHorizontalLeftMultiplier = 1;
		}
		
		if(mapping.flipHorizontalRightStick)
		{
			flipHorizontalRightMultiplier = -1;
		} 
		else 
		{
			flipHorizontalRightMultiplier = 1;
		}
		
		if(mapping.flipVerticalLeftStick)
		{
			flipVerticalLeftMultiplier = -1;
		} 
		else 
		{
			flipVerticalLeftMultiplier = 1;
		}
		
		if(mapping.flipVerticalRightStick)
		{
			flipVerticalRightMultiplier = -1;
		} 
		else 
		{
			flipVerticalRightMultiplier = 1;
		}
	}
	
	private void InitPadMapping()
	{
		// Remember to enable the L2Axis and R2Axis in the input manager if you're trying to re-map this class
		
		// Note that the pad names naming completely depends on the device itself so you should probably check the string first
		// DeadZones are PER MAPPING
		padMappings = new PadInputMapping[4];
		
		// Detection scans these four entries in this order. Every entry uses the same stick,
		// analog trigger and d-pad axis names. Flip flags and dead zones keep PadInputMapping's
		// defaults.
		padMappings[0] = new PadInputMapping();
		padMappings[0].padName = "MOGA";
		padMappings[0].leftStickHorizontal = "joystickAxis1";
		padMappings[0].leftStickVertical = "joystickAxis2";
		padMappings[0].rightStickHorizontal = "joystickAxis3";
		padMappings[0].rightStickVertical = "joystickAxis4";
		padMappings[0].dPadHorizontal = "joystickAxis5";
		padMappings[0].dPadVertical = "joystickAxis6";
		padMappings[0].R2Analog = "joystickAxis12";
		padMappings[0].L2Analog = "joystickAxis13";
		
		padMappings[0].leftStickButton = KeyCode.JoystickButton8;
		padMappings[0].rightStickButton = KeyCode.JoystickButton9;
		padMappings[0].dPadLeft = KeyCode.LeftArrow;
		padMappings[0].dPadRight = KeyCode.RightArrow;
		padMappings[0].dPadUp = KeyCode.UpArrow;
		padMappings[0].dPadDown = KeyCode.DownArrow;	
		padMappings[0].pause = KeyCode.JoystickButton10;
		padMappings[0].buttonA = KeyCode.JoystickButton0;
		padMappings[0].buttonB = KeyCode.JoystickButton1;
		padMappings[0].buttonX = KeyCode.JoystickButton2;
		padMappings[0].buttonY = KeyCode.JoystickButton3;	
		padMappings[0].L1 = KeyCode.JoystickButton4;	
		// This entry and the third and fourth entries use the KeycodeEmpty constant for the
		// digital triggers.
		padMappings[0].L2 = PadInputMapping.KeycodeEmpty;	
		padMappings[0].R1 = KeyCode.JoystickButton5;	
		padMappings[0].R2 = PadInputMapping.KeycodeEmpty;	
		
		// Amazon Fire Game Controller - axis are the same as those for the Moga controller
		padMappings[1] = new PadInputMapping();
		padMappings[1].padName = "Amazon Fire Game Controller";
		padMappings[1].leftStickHorizontal = "joystickAxis1";
		padMappings[1].leftStickVertical = "joystickAxis2";
		padMappings[1].rightStickHorizontal = "joystickAxis3";
		padMappings[1].rightStickVertical = "joystickAxis4";
		padMappings[1].R2Analog = "joystickAxis12";
		padMappings[1].L2Analog = "joystickAxis13";
		
		// More dPad controls
		padMappings[1].dPadHorizontal = "joystickAxis5";
		padMappings[1].dPadVertical = "joystickAxis6";
		
		padMappings[1].dPadLeft = KeyCode.LeftArrow;
		padMappings[1].dPadRight = KeyCode.RightArrow;
		padMappings[1].dPadUp = KeyCode.UpArrow;
		padMappings[1].dPadDown = KeyCode.DownArrow;	
		padMappings[1].pause = KeyCode.JoystickButton10;
		padMappings[1].buttonA = KeyCode.JoystickButton0;
		padMappings[1].buttonB = KeyCode.JoystickButton1;
		padMappings[1].buttonX = KeyCode.JoystickButton2;
		padMappings[1].buttonY = KeyCode.JoystickButton3;	
		padMappings[1].L1 = KeyCode.JoystickButton4;	
		// This entry leaves the stick buttons unset and maps buttons 8 and 9 to L2 and R2 instead.
		padMappings[1].L2 = KeyCode.JoystickButton8;	
		padMappings[1].R1 = KeyCode.JoystickButton5;	
		padMappings[1].R2 = KeyCode.JoystickButton9;
		
		// Nvidia shield
		padMappings[2] = new PadInputMapping();
		padMappings[2].padName = "NVIDIA Corporation NVIDIA Controller";
		padMappings[2].leftStickHorizontal = "joystickAxis1";
		padMappings[2].leftStickVertical = "joystickAxis2";
		padMappings[2].rightStickHorizontal = "joystickAxis3";
		padMappings[2].rightStickVertical = "joystickAxis4";
		padMappings[2].R2Analog = "joystickAxis12";
		padMappings[2].L2Analog = "joystickAxis13";
		
		// More dPad controls
		padMappings[2].dPadHorizontal = "joystickAxis5";
		padMappings[2].dPadVertical = "joystickAxis6";
		
		padMappings[2].dPadLeft = KeyCode.LeftArrow;
		padMappings[2].dPadRight = KeyCode.RightArrow;
		padMappings[2].dPadUp = KeyCode.UpArrow;
		padMappings[2].dPadDown = KeyCode.DownArrow;	
		padMappings[2].pause = KeyCode.JoystickButton10;
		padMappings[2].buttonA = KeyCode.JoystickButton0;
		padMappings[2].buttonB = KeyCode.JoystickButton1;
		padMappings[2].buttonX = KeyCode.JoystickButton2;
		padMappings[2].buttonY = KeyCode.JoystickButton3;	
		padMappings[2].L1 = KeyCode.JoystickButton4;	
		padMappings[2].L2 = PadInputMapping.KeycodeEmpty;	
		padMappings[2].R1 = KeyCode.JoystickButton5;	
		padMappings[2].R2 = PadInputMapping.KeycodeEmpty;
		
		// ASUS Gamepad - device string as seen in the Android build
		padMappings[3] = new PadInputMapping();
		padMappings[3].padName = "ASUS Gamepad";
		padMappings[3].leftStickHorizontal = "joystickAxis1";
		padMappings[3].leftStickVertical = "joystickAxis2";
		padMappings[3].rightStickHorizontal = "joystickAxis3";
		padMappings[3].rightStickVertical = "joystickAxis4";
		padMappings[3].R2Analog = "joystickAxis12";
		padMappings[3].L2Analog = "joystickAxis13";
		
		// More dPad controls
		padMappings[3].dPadHorizontal = "joystickAxis5";
		padMappings[3].dPadVertical = "joystickAxis6";
		
		padMappings[3].dPadLeft = KeyCode.LeftArrow;
		padMappings[3].dPadRight = KeyCode.RightArrow;
		padMappings[3].dPadUp = KeyCode.UpArrow;
		padMappings[3].dPadDown = KeyCode.DownArrow;	
		// This entry uses Escape for pause instead of joystick button 10.
		padMappings[3].pause = KeyCode.Escape;
		padMappings[3].buttonA = KeyCode.JoystickButton0;
		padMappings[3].buttonB = KeyCode.JoystickButton1;
		padMappings[3].buttonX = KeyCode.JoystickButton2;
		padMappings[3].buttonY = KeyCode.JoystickButton3;	
		padMappings[3].L1 = KeyCode.JoystickButton4;	
		padMappings[3].L2 = PadInputMapping.KeycodeEmpty;	
		padMappings[3].R1 = KeyCode.JoystickButton5;	
		padMappings[3].R2 = PadInputMapping.KeycodeEmpty;
	}
}
