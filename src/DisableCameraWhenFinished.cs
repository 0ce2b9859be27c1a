/*
 * Turns this object's camera on when a level loads and off when the game finishes, using
 * GameManager events; without a Camera component it never subscribes.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;

public class DisableCameraWhenFinished : MonoBehaviour 
{
	private Camera myCamera;
	void Start ()
	{
		myCamera = GetComponent<Camera>();
		if (myCamera == null)
		{
			return;
		}
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded += HandleLevelLoaded;
			GameManager.Instance.GameFinished += HandleGameFinished;
		}

	}

	void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
			GameManager.Instance.GameFinished -= HandleGameFinished;		
		}
	}
	
	void HandleLevelLoaded ()
	{
		myCamera.enabled = true;
	}

	void HandleGameFinished ()
	{
		myCamera.enabled = false;
	}
}
