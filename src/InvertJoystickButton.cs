/*
 * Toggle for inverted joystick input that stores the choice as "invertInput" in RemotePrefsAgent
 * (1 for on, 0 for off) and shows one of two visuals. The stored state is read on Start and each
 * time a menu opens, and a touch flips it. Outside the menu scene the toggle also follows
 * FlightManager's InvertInput event. SetOn and SetOff each write the pref, swap the visuals and
 * push the mode to FlightManager when one exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InvertJoystickButton : MonoBehaviour
{

	private ObserverCollider oc;
	public GameObject visON;
	public GameObject visOFF;
	
	private bool isON = false;
	
	void OnDestroy()
	{
		if (FlightManager.Instance != null)
		{
			FlightManager.Instance.InvertInput -= HandleInvertJoy;

		}
		
		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.MenuOpen -= HandleMenuOpen;
		}


	}
	
	void Start()
	{
		Check();
		oc = GetComponent<ObserverCollider>();
		oc.TouchDown += HandleTouchDown;
		
		if (SceneManager.GetActiveScene().name != "menu")
		{
			if (FlightManager.Instance != null)
			{
				FlightManager.Instance.InvertInput += HandleInvertJoy;
				
			}
		}

		MenuManager.Instance.MenuOpen += HandleMenuOpen;

	}

	private void HandleMenuOpen(MenuWindow obj)
	{
		Check();
	}

	private void Check()
	{
		// 100 is the default for a key that was never set and is treated as off; any other value
		// leaves the current state as it is.
		int invertInputPref = PluginAgents.RemotePrefsAgent.GetInt("invertInput", 100);
		switch (invertInputPref)
		{
			case 0:
				SetOff();
				break;
			
			case 1:
				SetOn();
				break;
			
			case 100:
				SetOff();
				break;
		}
	}

	private void HandleInvertJoy(bool invert)
	{
		// Acts only on a real change, so an event that repeats the current state does not rewrite
		// the pref.
		if (invert)
		{
			if (!isON)
			{
				SetOn();
			}
		}
		else
		{
			if (isON)
			{
				SetOff();
			}
		}
	}

	private void HandleTouchDown(ObserverTouch touch)
	{
		if (isON)
		{
			SetOff();
		}
		else
		{
			SetOn();
		}
		
		if (SceneManager.GetActiveScene().name != "menu")
		{
			if (FlightManager.Instance != null)
			{
				FlightManager.Instance.SetInvertInputMode(isON);

			}
		}
	}

	private void SetOn()
	{
		PluginAgents.RemotePrefsAgent.SetInt("invertInput", 1);
		isON = true;
		visON.SetActive(true);
		visOFF.SetActive(false);
		if (FlightManager.Instance != null)
		{
			FlightManager.Instance.SetInvertInputMode(true);

		}
	}

	private void SetOff()
	{
		PluginAgents.RemotePrefsAgent.SetInt("invertInput", 0);
		isON = false;
		visON.SetActive(false);
		visOFF.SetActive(true);
		if (FlightManager.Instance != null)
		{
			FlightManager.Instance.SetInvertInputMode(false);

		}
	}

	
}
