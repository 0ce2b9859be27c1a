/*
 * Pauses the level when the menu window whose name matches this GameObject's name opens. When that
 * window closes, the level resumes through a countdown, unless the game was already paused before
 * the menu opened. pauseStateBeforeMenuOpen carries that earlier state from open to close. It is
 * reset on every close that passes the checks.
 */
using ParkingGame.Gameplay;
using ParkingGame.UI;
using UnityEngine;
using UnityEngine.Events;

public class GameplayPausingMenu : MonoBehaviour 
{
	private string menuName;
	public bool pauseStateBeforeMenuOpen;
	private bool applicationBeingPaused;

	private void Start()
	{
		menuName = gameObject.name;
		
		MenuManager.Instance.MenuOpen +=  HandleMenuManagerInstanceMenuOpen;
		MenuManager.Instance.MenuClose +=  HandleMenuManagerInstanceMenuClose;
	}
	
	private void OnDestroy()
	{
		MenuManager.Instance.MenuOpen -=  HandleMenuManagerInstanceMenuOpen;
		MenuManager.Instance.MenuClose -=  HandleMenuManagerInstanceMenuClose;
	}

	protected virtual void HandleMenuManagerInstanceMenuOpen(MenuWindow obj)
	{
		// Proceeds only for this window and only with no other windows in the manager's cycle. It
		// also needs the end-game screen to be inactive and the flag not already set.
		if (!(!pauseStateBeforeMenuOpen && obj.name == menuName && MenuManager.Instance.WindowsInCycle == 0 &&
		      GameManager.Instance.GameState != GameState.EndGameScreen))
			return;
		// This is true only if the game was paused by something other than a running countdown.
		// Any running countdown is then stopped.
		pauseStateBeforeMenuOpen = GameManager.Instance.IsPaused && !MessageManager.Instance.CountDownRunning;
		MessageManager.Instance.StopCountDown();
		ParkingGame.Gameplay.GameManager.Instance.PauseLevel(true);
	}

	protected virtual void HandleMenuManagerInstanceMenuClose(MenuWindow obj)
	{
		if (!(GameManager.Instance != null && GameManager.Instance.GameState != GameState.EndGameScreen && MenuManager.Instance.WindowsInCycle == 0 && GameManager.Instance.IsPaused && obj.name == menuName))
			return;
		// If the game was paused before the menu opened, it stays paused and no countdown is
		// played.
		if (!pauseStateBeforeMenuOpen)
		{
			MessageManager.Instance.CountdownFinished += HandleCountdownOver;
			MessageManager.Instance.CountdownCanceled += HandleCountdownOver;

			MessageManager.Instance.PlayCountDown();
		}

		pauseStateBeforeMenuOpen = false;
	}

	/// <summary>
	/// A finished countdown and a cancelled one both unpause the level. The handler unhooks itself
	/// from both events first, so it runs once per countdown.
	/// </summary>
	void HandleCountdownOver()
	{
		MessageManager.Instance.CountdownFinished -= HandleCountdownOver;
		MessageManager.Instance.CountdownCanceled -= HandleCountdownOver;

		GameManager.Instance.PauseLevel(false);	
	}
}
