/*
 * Wakes each sleeping rigidbody in this object's hierarchy when the game manager reports a level
 * load.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class AdditionalRigidbodyHelper : MonoBehaviour
{
	private Rigidbody[] rigidbodies;
	private void Awake()
	{
		// Collected once here, so rigidbodies added to the hierarchy later are never woken.
		this.rigidbodies = this.GetComponentsInChildren<Rigidbody>();
		GameManager.Instance.LevelLoaded += this.HandleLevelLoaded;
	}

	private void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded -= this.HandleLevelLoaded;
		}
	}

	private void HandleLevelLoaded()
	{
		for (int i = 0; i < this.rigidbodies.Length; i++)
		{
			if (this.rigidbodies[i].IsSleeping())
			{
				this.rigidbodies[i].WakeUp();
			}
		}
	}
}
