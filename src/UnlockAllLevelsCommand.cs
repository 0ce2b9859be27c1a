/*
 * On press, runs the base handling first and then unlocks every level through
 * LevelScoreDataManager.
 */
using UnityEngine;


public class UnlockAllLevelsCommand : ButtonCommand
{
    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);

        ParkingGame.Scoring.LevelScoreDataManager.Instance.UnlockAllLevels();
    }
}
