/*
 * Brings the shipped level into the Playing state through Play, then checks pausing by call,
 * pausing through a menu with its resume countdown, and restarting. Pauses are seen through
 * Time.timeScale, IsPaused and a frozen ElapsedTime; a restart through the GameRestart event, the
 * state sequence and the level's objects put back.
 */
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelFlow
{
	public class PauseRestartTests : LevelFlowTest
	{
		/// <summary>
		/// Throttle is zero from FreshStart until here, which keeps the level waiting; full
		/// throttle for two frames must move it to Playing.
		/// </summary>
		void Play()
		{
			GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
			LevelAssets();
			GameScene();
			LoadToWaitingForPlayer();
			PlayerInput.Instance.Throttle = 1f;
			PlayerLoop.Frames(2);
			Assert.Equal(GameState.Playing, Game.GameState);
		}

		[Fact]
		public void PauseStopsGameTimeAndResumeRestoresIt()
		{
			Play();
			PlayerLoop.Seconds(1f);

			Game.PauseLevel(true);
			float elapsed = Game.ElapsedTime;
			PlayerLoop.Seconds(2f);

			Assert.Equal(0f, Time.timeScale);
			Assert.True(Game.IsPaused);
			Assert.Equal(elapsed, Game.ElapsedTime);

			Game.PauseLevel(false);
			PlayerLoop.Seconds(2f);

			Assert.Equal(1f, Time.timeScale);
			Assert.False(Game.IsPaused);
			// After the resume, 2 seconds must add about 2 to ElapsedTime, with 0.1 either side
			// for frame steps.
			Assert.InRange(Game.ElapsedTime, elapsed + 1.9f, elapsed + 2.1f);
		}

		[Fact]
		public void PauseMenuPausesWhileOpenAndResumesAfterTheCountdown()
		{
			GameObject gui = new GameObject("GUICamera", typeof(Camera), typeof(DragObserver));
			gui.GetComponent<Camera>().orthographic = true;
			new GameObject("MessageManager", typeof(MessageManager));
			GameObject menuObject = new GameObject("PauseMenu");
			menuObject.SetActive(false);
			menuObject.AddComponent<BoxCollider>();
			MenuWindow menu = menuObject.AddComponent<MenuWindow>();
			menu.defaultPlacementData = new MenuWindow.WindowPlacementData();
			menu.windowType = MenuWindowType.PopupWindow;
			menuObject.AddComponent<GameplayPausingMenu>();
			menuObject.SetActive(true);
			// The pause menu is built and activated before Play, so it exists when the level
			// starts.
			Play();

			MenuManager.Instance.OpenMenu("PauseMenu");
			PlayerLoop.Seconds(1f);
			Assert.True(Game.IsPaused);

			MenuManager.Instance.CloseMenu("PauseMenu");
			// Closing starts MessageManager's countdown: at 2 s it still runs and the game stays
			// paused, and by 3.5 s it has ended and play resumes at time scale 1.
			PlayerLoop.Seconds(2f);
			Assert.True(MessageManager.Instance.CountDownRunning);
			Assert.True(Game.IsPaused);
			PlayerLoop.Seconds(1.5f);

			Assert.False(MessageManager.Instance.CountDownRunning);
			Assert.False(Game.IsPaused);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void RestartPutsTheLevelBackAndWaitsForThePlayerAgain()
		{
			Play();
			PlayerLoop.Seconds(2f);
			Vehicle oldVehicle = Game.Vehicle;
			Obstacle cone = Object.FindObjectsOfType<Obstacle>().First();
			Vector3 conePosition = cone.transform.position;
			cone.transform.position += new Vector3(5f, 0f, 5f);
			int restarts = 0;
			Game.GameRestart += () => restarts++;
			// Throttle goes back to zero so the restarted level stops at WaitingForPlayer.
			PlayerInput.Instance.Throttle = 0f;

			Game.RestartLevel();

			Assert.Equal(GameState.RestartingLevel, Game.GameState);
			LoadToWaitingForPlayer();
			Assert.Equal(1, restarts);
			// The cone was moved by (5, 0, 5), so being back at its old position shows the restart
			// reset it.
			Assert.Equal(conePosition, cone.transform.position);
			Assert.Equal(0f, Game.ElapsedTime);
			Assert.True(oldVehicle == null);
			Assert.NotNull(Game.Vehicle);
			Assert.Single(Object.FindObjectsOfType<Vehicle>());
		}
	}
}
