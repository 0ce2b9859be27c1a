/*
 * Base for level objects that end a round. Each frame while the game runs, it asks the subclass's
 * CanEndGame and calls EndGame at most once per level load; the default EndGame raises FinishGame.
 * Instances outside play mode skip all of this.
 */
using ParkingGame.Gameplay;
using System;

namespace ParkingGame.Levels
{
	public abstract class GameFinishMonitor : LevelElement
	{
		public event Action FinishGame;
		private bool finishTriggered = false;
	
		protected override void Awake()
		{
			if (UnityEngine.Application.isPlaying)
			{
				base.Awake();
				GameManager.Instance.LevelLoaded += HandleLevelLoaded;
			}
		}

		protected override void OnDestroy()
		{
			if (UnityEngine.Application.isPlaying)
			{
				base.OnDestroy();
				if(GameManager.Instance != null)
				{
					GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
				}
			}
		}

		private void HandleLevelLoaded()
		{
			finishTriggered = false;
		}

		protected virtual void Update()
		{
			if (UnityEngine.Application.isPlaying)
			{
				// This fires only while the end-game animation is not playing, and finishTriggered
				// is cleared again only by GameManager.LevelLoaded.
				if (GameManager.Instance.IsGameStarted && !finishTriggered && CanEndGame() && !GameManager.Instance.EndGameAnimation.IsPlaying)
				{
					finishTriggered = true;
					EndGame();
				}
			}
		}

		protected abstract bool CanEndGame();

		protected virtual void EndGame()
		{
			OnFinishGame();	
		}

		public void OnFinishGame()
		{
			if (FinishGame != null)
			{
				FinishGame();
			}
		}
	}
}
