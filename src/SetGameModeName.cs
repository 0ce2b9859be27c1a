/*
 * Shows the current game mode on a Label. It uses the displayName of the first entry in
 * displayNames whose gameMode matches, or the enum's name when none matches. The text is set on
 * Start and again on every GameModeChanged event from the level settings.
 */
using System;
using System.Linq;
using UnityEngine;
using ParkingGame.Gameplay;
using Settings;

public class SetGameModeName : MonoBehaviour
{
	[Serializable]
	public class GameModeDisplay
	{
		public GameMode gameMode;
		public string displayName;
	}

	public Label label;
	public GameModeDisplay[] displayNames;

	private Label Label
	{
		get
		{
			// When no label is assigned, this looks up a Label on the same GameObject and caches
			// it in the field.
			if (label == null) label = GetComponent<Label>();
			return label;
		}
	}

	private void Start()
	{
		GameSettings.Instance.levelSettings.GameModeChanged += HandleGameModeChanged;
		HandleGameModeChanged(GameSettings.Instance.levelSettings.GameMode);
	}

	private void OnDestroy()
	{
		GameSettings.Instance.levelSettings.GameModeChanged -= HandleGameModeChanged;
	}

	private void HandleGameModeChanged(GameMode gameMode)
	{
		GameModeDisplay elem = displayNames.FirstOrDefault(x => x.gameMode == gameMode);
		if (elem == null) Label.Text = gameMode.ToString();
		else Label.Text = elem.displayName;
	}
}
