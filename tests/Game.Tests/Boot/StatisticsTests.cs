/*
 * Checks that StatisticsManager records a run when FinishTest's end-of-game flow runs.
 * PlayWithStatistics initialises the manager, doubles the time limit multiplier and starts a level
 * before anything is played. A finished run is expected in the level history with its stars and
 * score, in the mode totals and in the distances driven. A failed run adds one fail to its level
 * and a history entry with no stars.
 */
using Game.Tests.Finish;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Statistics;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
	public class StatisticsTests : FinishTest
	{
		void PlayWithStatistics()
		{
			StatisticsManager.Instance.Init();
			GameConfigDataManager.Instance.Config.TimeSettings.TimeLimitMultiplier = 2f;
			Scene();
			Play(60f, Vector3.zero);
		}

		[Fact]
		public void AFinishedRunGoesToTheHistoryWithTheModeTotalsAndTheDistancesDriven()
		{
			PlayWithStatistics();
			Step("OnVehicleLoaded");
			// Ten frames of 0.5 forward give 5 units and the four frames back below give 2. The
			// expected Distance is therefore 7, counting both directions, and DistanceReverse is
			// 2.
			for (int i = 0; i < 10; i++)
			{
				Car.transform.position += Car.transform.forward * 0.5f;
				PlayerLoop.Frame();
			}
			for (int i = 0; i < 4; i++)
			{
				Car.transform.position -= Car.transform.forward * 0.5f;
				PlayerLoop.Frame();
			}
			// Elapsed time is set just before the end animation, so the run is rated on 70
			// seconds. With the doubled time limit the test expects 2 stars.
			Game.ElapsedTime = 70f;
			Game.PlayEndGameAnimation();
			PlayerLoop.Seconds(2f);

			StatisticsData data = StatisticsManager.Instance.Data;
			StatisticsData.LevelHistoryEntry entry = Assert.Single(data.LevelHistory);
			Assert.Equal(Level, entry.LevelName);
			Assert.Equal(2, entry.StarCount);
			Assert.Equal(Game.Score.finalScore, entry.Score);
			Assert.True(entry.WasHighscore && entry.PlayedFirstTime);
			Assert.Equal(1, data.GameStatTotal.runs2Stars);
			Assert.Equal(1, data.GameStatTotal.levelsMin1Stars);
			Assert.Equal(2, data.GameStatTotal.starCount);
			Assert.Equal(entry.Score, data.GameStatTotal.totalModeScore);
			Assert.Equal(7f, data.currentCarStats.Distance, 3);
			Assert.Equal(2f, data.currentCarStats.DistanceReverse, 3);
			Assert.Equal(0, data.currentLevelStats.FailsCount);
		}

		[Fact]
		public void AFailedRunCountsAsAFailOfItsLevel()
		{
			PlayWithStatistics();
			// No driving happens in this run. It still gets a history entry, with 0 stars and
			// nothing added to the 2- or 3-star run totals.
			Game.PlayEndGameAnimation(GameResult.Failed);
			PlayerLoop.Seconds(2f);

			StatisticsData data = StatisticsManager.Instance.Data;
			Assert.Equal(1, data.currentLevelStats.FailsCount);
			Assert.Equal(0, Assert.Single(data.LevelHistory).StarCount);
			Assert.Equal(0, data.GameStatTotal.runs2Stars + data.GameStatTotal.runs3Stars);
		}
	}
}
