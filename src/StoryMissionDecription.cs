/*
 * Opens the mission description after the story dialog on some levels. Awake subscribes to the
 * game and story managers; when a dialog finishes on level index 0, 2, 4 or 6 it pauses the level
 * and opens the MissionDescription menu. GameStarted removes all handlers, so later dialogs do
 * nothing. OnMissionDescriptionClosed passes the close on to MissionDescriptionClosed subscribers.
 */
using System;
using ParkingGame.Gameplay;
using ParkingGame.Story;
using UnityEngine;

public class StoryMissionDecription : MonoBehaviour
{
	private static StoryMissionDecription instance;

	public static StoryMissionDecription Instance
	{
		get
		{
			if (instance == null)
			{
				// Found lazily and cached; while none exists in the scene, each access searches
				// again and returns null.
				instance = (UnityEngine.Object.FindObjectOfType(typeof(StoryMissionDecription)) as StoryMissionDecription);
			}
			return instance;
		}
	}

	public event Action MissionDescriptionClosed;

	private void Awake()
	{
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded += HandleLevelLoaded;
			GameManager.Instance.GameStarted += HandleGameStarted;
		}
		if (StoryManager.Instance != null)
		{
			StoryManager.Instance.DialogFinished += HandleDialogFinished;
		}
	}

	private void HandleGameStarted()
	{
		if (StoryManager.Instance != null)
		{
			StoryManager.Instance.DialogFinished -= HandleDialogFinished;
		}
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
			GameManager.Instance.GameStarted -= HandleGameStarted;
		}
	}

	private void HandleDialogFinished()
	{
		if (StoryManager.Instance != null)
		{
			// Unsubscribing first means the description opens at most once per object.
			StoryManager.Instance.DialogFinished -= HandleDialogFinished;
		}
		if (GameManager.Instance.LevelIndex == 0 || GameManager.Instance.LevelIndex == 2 || GameManager.Instance.LevelIndex == 4 || GameManager.Instance.LevelIndex == 6)
		{
			GameManager.Instance.PauseLevel(true);
			MenuManager.Instance.OpenMenu("MissionDescription", true);
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes so the managers stop calling into a destroyed object.
		if (GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
			GameManager.Instance.GameStarted -= HandleGameStarted;
		}
		if (StoryManager.Instance != null)
		{
			StoryManager.Instance.DialogFinished -= HandleDialogFinished;
		}
	}

	private void HandleLevelLoaded()
	{
	}

	public void OnMissionDescriptionClosed()
	{
		if (this.MissionDescriptionClosed != null)
		{
			this.MissionDescriptionClosed();
		}
	}
}
