/*
 * Pressing it starts the end-game animation with the configured result, failed by default.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class FinishGameCommand : ButtonCommand
{
    public GameResult gameResult = GameResult.Failed;

	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);

		GameManager.Instance.PlayEndGameAnimation(gameResult);
	}
}
