/*
 * Shows how many levels of the current game mode, difficulty and vehicle type are done, as
 * done/total in a title, and activates a child image for the vehicle type. Refresh recomputes this
 * from the level settings and saved scores. It runs on Awake, on each change of mode, difficulty
 * or vehicle, and when a game finishes. If no GameManager exists yet, the game-finished
 * subscription waits for its InstanceInit event.
 */
using UnityEngine;
using Settings;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using System.Collections.Generic;

public class MissionCountForCurrentGameMode : MonoBehaviour 
{
	public exSpriteFont title;
	public string titleAppendix = string.Empty;
	private GameMode gameMode;
	private GameDifficulty gameDifficulty;
	private VehicleType vehicleType;
	private List<LevelScoreData> modeScores;
	public Transform imagesParent;
	private Dictionary<VehicleType, GameObject> images;
	/// <summary>
	/// Starts at -1 so the first Refresh treats any vehicle type as a change and activates its
	/// image.
	/// </summary>
	private VehicleType currentVehicleType = (VehicleType)(-1);

	void Awake()
	{
		GameSettings.Instance.levelSettings.GameModeChanged += HandleGameModeChanged;
		GameSettings.Instance.levelSettings.GameDifficultyChanged += HandleGameDifficultyChanged;
		GameSettings.Instance.levelSettings.VehicleTypeChanged += HandleVehicleTypeChanged;


		if (!GameManager.Instance)
		{
			GameManager.InstanceInit += HandleGameManagerInstanceInit;
		}
		else
		{
			HandleGameManagerInstanceInit();
		}

		if (imagesParent)
		{
			images = new Dictionary<VehicleType, GameObject>();
			// Children are keyed by their name parsed as a VehicleType, and two children with the
			// same valid name would make Add throw. Every child starts inactive.
			foreach (Transform t in imagesParent)
			{
				if (System.Enum.IsDefined(typeof(VehicleType), t.gameObject.name))
				{
					images.Add((VehicleType)System.Enum.Parse(typeof(VehicleType), t.gameObject.name), t.gameObject);
				} 
				else 
				{
					Debug.LogWarning("Image \"" + t.gameObject.name + "\": VehicleType missing");
				}
				t.gameObject.SetActive(false);
			}
		}

		Refresh();
	}

	private void HandleGameManagerInstanceInit()
	{
		GameManager.Instance.GameFinished += HandleGameFinished;
	}

	void OnDestroy()
	{
		if (GameSettings.Instance != null)
		{
			GameSettings.Instance.levelSettings.VehicleTypeChanged -= HandleVehicleTypeChanged;
			GameSettings.Instance.levelSettings.GameDifficultyChanged -= HandleGameDifficultyChanged;
			GameSettings.Instance.levelSettings.GameModeChanged -= HandleGameModeChanged;
		}
		if (GameManager.Instance)
		{
			GameManager.Instance.GameFinished -= HandleGameFinished;
		}
		GameManager.InstanceInit -= HandleGameManagerInstanceInit;
	}

	private void HandleGameFinished()
	{
		Refresh();
	}

	private void HandleGameModeChanged(GameMode obj)
	{
		Refresh();
	}
	
	private void HandleGameDifficultyChanged (GameDifficulty obj)
	{
		Refresh();
	}
	private void HandleVehicleTypeChanged (VehicleType obj)
	{
		Refresh();
	}
	
	void Refresh()
	{
		gameMode = GameSettings.Instance.levelSettings.GameMode;
		gameDifficulty = GameSettings.Instance.levelSettings.GameDifficulty;
		vehicleType = GameSettings.Instance.levelSettings.VehicleType;

		modeScores = LevelScoreDataManager.Instance.LoadModeScores(gameMode, gameDifficulty, vehicleType);

		int count = 0;
		foreach(LevelScoreData data in modeScores)
		{
			// A level counts as done when it is unlocked and has at least one star.
			if (data.LevelState != LevelState.Locked && data.StarCount > 0)
			{
				count ++;
			}
		}


		// Only on a vehicle change is the previous image hidden and the new one shown; a missing
		// image is skipped.
		if (images != null && vehicleType != currentVehicleType)
		{
			GameObject image;
			images.TryGetValue(currentVehicleType, out image);
			
			if (image)
			{
				image.SetActive(false);
			}

			currentVehicleType = vehicleType;

			image = null;
			images.TryGetValue(currentVehicleType, out image);
			if (image)
			{
				image.SetActive(true);
			}
		}

		// With 12 levels, 5 done and the appendix " cleared", this reads 5/12 cleared.
		title.text = count + "/" + modeScores.Count + titleAppendix;
		title.Commit();
	}
}
