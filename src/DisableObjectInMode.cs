/*
 * Deactivates its own GameObject whenever the current game mode in GameSettings matches any listed
 * mode, checking both on Awake and on every enable.
 */
using UnityEngine;
using Settings;

public class DisableObjectInMode : MonoBehaviour 
{
	public GameMode[] gameMode;


	void Awake()
	{
		SetObjectState();
	}

	void OnEnable () 
	{
		SetObjectState();
	}

	void SetObjectState()
	{
		for( int i = 0; i < gameMode.Length; i++ ) 
		{
			if( GameSettings.Instance.levelSettings.GameMode == gameMode[i] )
			{
				gameObject.SetActive(false);
				break;
			}
		}
	}

}
