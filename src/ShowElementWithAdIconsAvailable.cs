/*
 * Shows or hides this GameObject from the remote parameter ENABLE_ICONS. If the parameter reads
 * TRUE in any case, the object's active state is set to stateWithMoreGames; otherwise to its
 * inverse. This is applied when initialization is done, either at Awake or through
 * InitializedEvent, and again on each OnEnable after that.
 */
using UnityEngine;
using ParkingGame;
using IAP;

public class ShowElementWithAdIconsAvailable : MonoBehaviour 
{
	public bool stateWithMoreGames = true;

	private void Awake () 
	{
		if (ApplicationInitialization.IsInitialized)

		{
			Init();
		}
		else
		{
			ApplicationInitialization.InitializedEvent += Init;
		}
	}

	private void OnEnable()
	{
		if (ApplicationInitialization.IsInitialized)
		{
			SetState();
		}
	}
	
	private void OnDestroy()
	{
		ApplicationInitialization.InitializedEvent -= Init;
	}

	private void Init()
	{
		// Init unsubscribes itself so the event applies it once, and OnDestroy removes it in case
		// it never fired.
		ApplicationInitialization.InitializedEvent -= Init;
		SetState();
	}
		 
	private void SetState()
	{
		// Upper-casing makes "true" and "True" match; any other value, including empty, counts as
		// false.
		SetState(PluginManager.GetRemoteParameter("ENABLE_ICONS").ToUpper() == "TRUE");
	}

	private void SetState(bool elementState)
	{
		if (elementState)
		{
			gameObject.SetActive(stateWithMoreGames);
		}
		else
		{
			gameObject.SetActive(!stateWithMoreGames);
		}
	}
}
