/*
 * Button condition that passes when the IAP item or its dependencies are owned, or when no level
 * of the game mode (Normal difficulty, VehicleType.Car0) is Locked; otherwise it opens the named
 * popup menu and fails.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ParkingGame.Scoring;

public class CarrerOrIAPCondition : ButtonCondition
{
	public IAP.IAPItemID itemID;
	public GameMode gameMode;

	public string menuPopupName;

	// for carrer
	List<LevelScoreData> CurrentModeScoreData;

	public override bool IsFullfiled()
	{
		if (IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(itemID) || isCarrerCompleted())
		{
			return true;
		}
		else
		{
			// The popup opens on every failed check, as a side effect of evaluating the condition.
			MenuManager.Instance.OpenMenu(menuPopupName, true);
			return false;
		}
	}

	private bool isCarrerCompleted()
	{
		CurrentModeScoreData = LevelScoreDataManager.Instance.LoadModeScores(gameMode, GameDifficulty.Normal, VehicleType.Car0);

		// Starts true, so an empty score list counts as completed.
		bool ret = true;
		for(int i = 0; i < CurrentModeScoreData.Count; i++)
		{
			if(CurrentModeScoreData[i].LevelState == LevelState.Locked)
			{
				ret = false;
			}
		}


		return ret;
	}
}
