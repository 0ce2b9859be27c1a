/*
 * Polls joystick names every padConnectionCheckInterval seconds of real time and replaces the
 * shared static PadInputData when a pad appears or its name changes. On connect it attaches the
 * data to InputManagement.InputManager, keeps the screen awake and raises PadConnected. On
 * disconnect it detaches the data, restores the system sleep setting and raises PadDisconnected.
 * Update calls MyUpdate on the current data every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PadInput : MonoBehaviour {
	
	public bool debug = true;
	public bool showInfoOnPadConnect = true;
	public float padConnectionCheckInterval = 1.0f;

	public static PadInputData padInputData;

	public static event System.Action PadConnected;
	public static event System.Action PadDisconnected;
	
	string activeJoystickName;
	string[] joysticks;

	void Start ()
	{
		MogaStart ();

		// Built before the first Update, which needs padInputData to be non-null.
		padInputData = new PadInputData (-1);

		if(padInputData.padConnected)
		{
			OnPadConnected();
		}

		StartCoroutine("CheckForConnection");
	}

	void Update ()
	{
		padInputData.MyUpdate();
	}

	void MogaStart()
	{
	}

	IEnumerator CheckForConnection ()
	{
		while (true) 
		{
			CheckForJoystick ();
			// Uses real time, so checks keep running while Time.timeScale is zero.
			float startTime = Time.realtimeSinceStartup;
			while( Time.realtimeSinceStartup - startTime < padConnectionCheckInterval)
			{
				yield return null;
			}
		}
	}
	
	void CheckForJoystick ()
	{
		activeJoystickName = DetectedActiveJoystick ();
		
		// Connects only when no pad is marked connected and a non-empty name is found.
		if (!padInputData.padConnected && !string.IsNullOrEmpty (activeJoystickName)) 
		{
			padInputData = new PadInputData (1);
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			padInputData.padName = activeJoystickName;
			OnPadConnected ();
		} 
		else if (padInputData.padConnected && padInputData.padName != activeJoystickName) 
		{
			padInputData = new PadInputData (-1);
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			OnPadDisconnected ();
		}
	}
	
	string DetectedActiveJoystick ()
	{
		// Skips empty entries so the first non-empty name wins; returns null when there is none.
		joysticks = Input.GetJoystickNames ();
		if (joysticks.Length != 0) 
		{
			for(int i=0; i<joysticks.Length; i++)
			{
				if(!string.IsNullOrEmpty(joysticks[i]))
				{
					return joysticks[i];
				}
			}
		}
		return null;
	}
	

	void OnPadConnected()
	{
		InputManagement.InputManager.AttachPad(padInputData);
		if(PadConnected != null)
		{
			PadConnected();
		}
	}

	void OnPadDisconnected()
	{
		InputManagement.InputManager.DetachPad();
		if(PadDisconnected != null)
		{
			PadDisconnected();
		}
	}

}
