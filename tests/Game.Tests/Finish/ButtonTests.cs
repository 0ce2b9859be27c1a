/*
 * Checks the end screen's buttons after level02 is finished. Each test builds its button at one
 * GUI point, plays to the end screen, then taps that point and checks the level chosen, the scenes
 * loaded, or the screen hidden. Scene loads are recorded only from the end of FinishedWith onward,
 * so loads made during setup never reach the assertions.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class ButtonTests : FinishTest
	{
		/// <summary>
		/// Names of the scenes whose load started after the end screen came up, in order; an empty
		/// list means the tap loaded nothing.
		/// </summary>
		readonly List<string> loads = new List<string>();

		void Loads(string scene)
		{
			loads.Add(scene);
		}

		public override void Dispose()
		{
			// Removed before the base teardown so the event keeps no handler from this test.
			UnitySceneManager.LoadSceneStarted -= Loads;
			base.Dispose();
		}

		/// <summary>Plays level02 to its end screen with the given end-screen buttons in place.</summary>
		void FinishedWith(System.Action buttons)
		{
			Scene();
			Window("Loading");
			buttons();
			Play(60f, Vector3.zero);
			Game.ElapsedTime = 30f;
			Game.PlayEndGameAnimation();
			PlayerLoop.Seconds(2f);
			// Subscribed last, after the two seconds of end animation, so only loads caused by a
			// later tap are recorded.
			UnitySceneManager.LoadSceneStarted += Loads;
		}

		[Fact]
		public void NextLevelButtonShowsWhenTheNextLevelIsOpenAndLoadsIt()
		{
			LoadNextLevelCommand next = null;
			FinishedWith(() => next = ButtonWith<LoadNextLevelCommand>("Next", new Vector3(3f, -3f, 0f)));
			Assert.False(next.gameObject.activeSelf);

			// Unlocking index 2, the third entry of Levels, is what reveals the button; the tap
			// then selects level03 and loads the game scene.
			ParkingGame.Scoring.LevelScoreDataManager.Instance.UnlockLevel(GameMode.Template, GameDifficulty.Normal, VehicleType.Car0, 2);
			Assert.True(next.gameObject.activeSelf);
			Tap(new Vector3(3f, -3f, 0f));

			Assert.Equal("level03", GameSettings.Instance.levelSettings.LevelName);
			Assert.Equal(new[] { UnitySceneManager.GameSceneName }, loads);
			Assert.True(IsOpen("Loading"));
		}

		[Theory]
		[InlineData(VehicleType.Car0, "level16")]
		[InlineData(VehicleType.Car6, "level06")]
		[InlineData(VehicleType.Truck, "level01")]
		public void NewCarButtonLoadsTheFirstLevelOfTheBoughtVehicle(VehicleType bought, string level)
		{
			ModeConfig(0, VehicleType.Car0, VehicleType.Car0, bought);
			FinishedWith(() => ButtonWith<LoadNewCarLevelCommand>("NewCar", new Vector3(3f, -3f, 0f)));
			CurrencyMenus.vehicleType = bought;
			ParkingGame.Scoring.LevelScoreDataManager.Instance.UnlockLevelsWithVehicleType(bought);

			Tap(new Vector3(3f, -3f, 0f));

			Assert.Equal(level, GameSettings.Instance.levelSettings.LevelName);
			Assert.Equal(new[] { UnitySceneManager.GameSceneName }, loads);
		}

		[Fact]
		public void RetryButtonRestartsTheLevelBehindTheLoadingMenu()
		{
			bool restarted = false;
			FinishedWith(() => ButtonWith<RetryLevelWithModeMenuCommand>("Retry", new Vector3(3f, -3f, 0f)));
			Game.GameRestart += () => restarted = true;

			Tap(new Vector3(3f, -3f, 0f));

			Assert.True(restarted);
			Assert.Equal(GameState.RestartingLevel, Game.GameState);
			Assert.True(IsOpen("Loading"));
			Assert.Empty(loads);
		}

		[Fact]
		public void CloseButtonHidesTheResult()
		{
			FinishedWith(() => ButtonWith<CloseResult>("Close", new Vector3(3f, -3f, 0f)));
			EndScreen screen = Add<EndScreen>("EndScreen", e =>
			{
				e.Button = new GameObject("ResultButton");
				e.result = new GameObject("Result");
			});

			Tap(new Vector3(3f, -3f, 0f));

			Assert.False(screen.Button.activeSelf);
			Assert.False(screen.result.activeSelf);
		}
	}
}
