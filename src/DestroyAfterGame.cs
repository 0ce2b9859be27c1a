/*
 * Destroys its GameObject when GameManager raises GameRestart, and unsubscribes on destroy if the
 * manager still exists.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class DestroyAfterGame : MonoBehaviour 
{
	void Start ()
	{
		GameManager.Instance.GameRestart += HandleGameRestart;
	}
	
	
	void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameRestart -= HandleGameRestart;
		}
	}

	private void HandleGameRestart()
	{
		Destroy(gameObject);
	}
}
