/*
 * Button command that unlocks the next level for the current mode, difficulty and vehicle.
 * Pressing it consumes one skip-level item and hides the button. The button also hides itself when
 * the current level is the last in the mode's level list; it checks this on enable, in Awake when
 * the end-game screen is showing, and when a game finishes.
 */
using UnityEngine;
using IAP;
using Settings;
using ParkingGame.Scoring;
using ParkingGame.Levels;
using ParkingGame.Gameplay;

public class UnlockNextLevelCommand : ButtonCommand
{
	protected override void Awake()
	{
		base.Awake();
		if (GameManager.Instance != null) 
		{
			if (GameManager.Instance.GameState == GameState.EndGameScreen) 
			{
				// Called directly when the end screen is already showing; Unity also calls
				// OnEnable after Awake when the object is enabled.
				OnEnable();
			}
			// Subscribing in Awake keeps the check running on game finish even while the button is
			// inactive.
			GameManager.Instance.GameFinished += HandleGameFinished;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (GameManager.Instance != null)
		{
			GameManager.Instance.GameFinished -= HandleGameFinished;
		}
	}

    private void OnEnable()
	{
		string[] levelsList = LevelDataManager.Instance.GetLevelList(GameSettings.Instance.levelSettings.GameMode);
		// E.g. LevelIndex 9 in a 10-level list gives 10 >= 10, meaning there is no next level, so
		// the button hides; nothing here shows it again.
		if (GameManager.Instance.LevelIndex + 1 >= levelsList.Length) 
		{
			gameObject.SetActive(false);
		}
	}

	private void HandleGameFinished()
	{
		OnEnable();
	}

	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		// The unlock targets LevelIndex + 1 under the current level settings, and the skip item is
		// consumed after it.
		LevelScoreDataManager.Instance.UnlockLevel(GameSettings.Instance.levelSettings.GameMode, GameSettings.Instance.levelSettings.GameDifficulty, GameSettings.Instance.levelSettings.VehicleType, GameManager.Instance.LevelIndex + 1);
		StoreManager.Instance.UseConsumableItem(IAPItemID.iap_skip_level);
		gameObject.SetActive(false);
	}
}
