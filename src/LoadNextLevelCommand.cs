/*
 * Sets up a load-level button for the next level. When the game finishes or the level data
 * reloads, it asks GameManager for the next level's name and game mode and shows itself only if
 * the next level is unlocked. On press it stores that mode and name in the level settings, then
 * hands over to the base handler, whose levelName Awake set to the game scene.
 */
using ParkingGame.Gameplay;
using ParkingGame.UI;
using Settings;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextLevelCommand : LoadLevelCommand {
	private string      levelToLoad;
	private GameMode    nextGameMode;

	protected override void Awake() {
		base.Awake();

		GameManager.Instance.GameFinished += HandleLevelFinished;
		GameManager.Instance.LevelDataReloaded += HandleLevelFinished;

		levelName = UnitySceneManager.GameSceneName;
	}

	private void HandleLevelFinished() {
		nextGameMode = GameSettings.Instance.levelSettings.GameMode;   // both unchanged if next level is located in the same game mode

		gameObject.SetActive(GameManager.Instance.NextUnlocked);
		levelToLoad = GameManager.Instance.GetNextLevelName(ref nextGameMode, GameManager.Instance.LevelIndex);
	}

	protected override void HandlePressed(Button button) {
		Debug.Log(levelToLoad);

		if (nextGameMode != GameSettings.Instance.levelSettings.GameMode) {
			GameSettings.Instance.levelSettings.GameMode = nextGameMode;
		}

		GameSettings.Instance.levelSettings.LevelName = levelToLoad;

		base.HandlePressed(button);
	}
}
