using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;

public class SkipButtonDisabler : MonoBehaviour
{
	public bool state;

	/// <summary>
	/// Subscribing in Awake rather than OnEnable keeps the events arriving while the object is
	/// inactive, so it can switch itself back on.
	/// </summary>
	private void Awake()
	{
		GameManager.Instance.GameFinished += HandleLevelDataReloaded;
		GameManager.Instance.LevelDataReloaded += HandleLevelDataReloaded;
	}

	private void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelDataReloaded -= HandleLevelDataReloaded;
			GameManager.Instance.GameFinished -= HandleLevelDataReloaded;
		}
	}

	private void HandleLevelDataReloaded()
	{
		int nextLevelIndex = GameManager.Instance.LevelIndex + 1;
		// With state true, the object is active when the next level is unlocked or when there is
		// none, and inactive when it is locked; state false inverts this. E.g. LevelIndex 4 with 5
		// levels gives index 5, which is past the end, so the object takes state.
		if (nextLevelIndex < GameManager.Instance.CurrentModeScoreData.Count)
		{
			if (GameManager.Instance.CurrentModeScoreData[nextLevelIndex].LevelState != LevelState.Locked)
			{
				gameObject.SetActive(state);
			}
			else
			{
				gameObject.SetActive(!state);
			}
		}
		else
		{
			gameObject.SetActive(state);
		}
	}

}
