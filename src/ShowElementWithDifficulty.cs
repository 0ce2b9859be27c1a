/*
 * Shows or hides its game object according to the current game difficulty, applying the rule on
 * Start and on each difficulty change until destroyed.
 */
using System;
using Settings;
using UnityEngine;

public class ShowElementWithDifficulty : MonoBehaviour
{
	public GameDifficulty[] difficultiesActive;

	public bool stateWithDifficulty;

	private void Start()
	{
		// The subscription stays while the object is inactive, so a hidden element can reappear
		// when the difficulty changes.
		GameSettings.Instance.levelSettings.GameDifficultyChanged += HandleGameDifficultyChanged;
		SetState(GameSettings.Instance.levelSettings.GameDifficulty);
	}

	private void OnDestroy()
	{
		GameSettings.Instance.levelSettings.GameDifficultyChanged -= HandleGameDifficultyChanged;
	}

	private void HandleGameDifficultyChanged(GameDifficulty difficulty)
	{
		SetState(difficulty);
	}

	private void SetState(GameDifficulty difficulty)
	{
		// A listed difficulty applies stateWithDifficulty, and any other applies its opposite:
		// with {Hard} and true, the object is visible only on Hard.
		if (Array.Exists(difficultiesActive, (GameDifficulty x) => x == difficulty))
		{
			base.gameObject.SetActive(stateWithDifficulty);
		}
		else
		{
			base.gameObject.SetActive(!stateWithDifficulty);
		}
	}
}
