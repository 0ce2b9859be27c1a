/*
 * A button command that loads the game scene at a level chosen from the currently selected vehicle
 * type. After the game finishes or the level data reloads, the button shows itself only if the
 * next level is unlocked.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.UI;
using Settings;
using UnityEngine;

public class LoadNewCarLevelCommand : LoadLevelCommand
{
	/// <summary>
	/// Maps the vehicle type value to a position, and the level number is that position times five
	/// plus one.
	/// </summary>
	public static readonly Dictionary<int, int> enumToActualOrder = new Dictionary<int, int>
	{
		{ 0, 3 },
		{ 1, 7 },
		{ 2, 5 },
		{ 3, 4 },
		{ 4, 6 },
		{ 5, 2 },
		{ 6, 1 },
		{ 7, 0 },
		{ 8, 8 },
		{ 9, 9 }
	};

	private string levelToLoad;

	private GameMode nextGameMode;

	protected override void Awake()
	{
		base.Awake();
		GameManager.Instance.GameFinished += HandleLevelFinished;
		GameManager.Instance.LevelDataReloaded += HandleLevelFinished;
		levelName = UnitySceneManager.GameSceneName;
	}

	private void HandleLevelFinished()
	{
		nextGameMode = GameSettings.Instance.levelSettings.GameMode;
		base.gameObject.SetActive(GameManager.Instance.NextUnlocked);
		// Computes the next level name here, although HandlePressed writes a different name into
		// settings before loading.
		levelToLoad = GameManager.Instance.GetNextLevelName(ref nextGameMode, GameManager.Instance.LevelIndex);
	}

	protected override void HandlePressed(Button button)
	{
		Debug.LogError("CurrencyMenus.vehicleType " + CurrencyMenus.vehicleType);
		int levelNumber;
		// Type 1 maps to 7, giving level 36. Type 7 maps to 0, giving level 1. A type that is not
		// in the table also gives level 1.
		levelNumber = ((!enumToActualOrder.TryGetValue((int)CurrencyMenus.vehicleType, out levelNumber)) ? 1 : ((levelNumber * 5) + 1));
		string newLevelName = "level";
		// Numbers below 10 get a leading zero, so 1 becomes "level01" and 36 becomes "level36".
		newLevelName = ((levelNumber >= 10) ? (newLevelName + levelNumber) : (newLevelName + "0" + levelNumber.ToString()));
		Debug.LogError("trying to load " + newLevelName);
		GameSettings.Instance.levelSettings.LevelName = newLevelName;
		base.HandlePressed(button);
	}
}
