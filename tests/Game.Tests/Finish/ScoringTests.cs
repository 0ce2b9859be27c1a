/*
 * Finishes a played level at chosen times and checks the resulting score, stars and flags, and
 * what is saved for Normal with Car0. FinishAt sets the elapsed time, plays the end animation and
 * waits until the end screen. SaveGold seeds a three-star record, and Saved reloads from storage
 * past the cache. Every test doubles the time limit first.
 */
using System.Collections.Generic;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class ScoringTests : FinishTest
	{
		/// <summary>Finishes the level at the given elapsed seconds and waits out the end animation.</summary>
		void FinishAt(float seconds)
		{
			Game.ElapsedTime = seconds;
			Game.PlayEndGameAnimation();
			PlayerLoop.Seconds(2f);
			Assert.Equal(GameState.EndGameScreen, Game.GameState);
		}

		/// <summary>Saves a three-star gold run (5000 points in 60 s) for the level at the index, on Normal with Car0.</summary>
		static void SaveGold(int level)
		{
			List<LevelScoreData> before = LevelScoreDataManager.Instance.LoadModeScores(GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
			before[level] = new LevelScoreData { LevelState = LevelState.Gold, ScoreBest = 5000, StarCount = 3, TimeBest = 60f };
			LevelScoreDataManager.Instance.SaveModeScores(before, GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
		}

		static List<LevelScoreData> Saved(GameDifficulty difficulty)
		{
			LevelScoreDataManager.Instance.ClearScoresCache();
			return LevelScoreDataManager.Instance.LoadModeScores(GameMode.Template, difficulty, VehicleType.Car0);
		}

		[Fact]
		public void FinishingSavesTheScoreOfItsModeAndDifficultyAndMarksTheFirstBest()
		{
			GameConfigDataManager.Instance.Config.TimeSettings.TimeLimitMultiplier = 2f;
			Scene();
			Play(60f, Vector3.zero);
			Assert.Equal(1, Game.LevelIndex);

			// At 70 s the run scores 4286 with two stars; the expected scores in this file fit
			// 5000 × 60 / seconds, here 4285.7 rounded. As the first score it is also the
			// highscore, and Kids keeps a best of 0.
			FinishAt(70f);

			Assert.Equal(2, Game.Score.StarCount);
			Assert.Equal(4286, Game.Score.finalScore);
			Assert.True(Game.Score.isFirst);
			Assert.True(Game.Score.isHighscore);
			LevelScoreData saved = Saved(GameDifficulty.Normal)[1];
			Assert.Equal(4286, saved.ScoreBest);
			Assert.Equal(2, saved.StarCount);
			Assert.Equal(70f, saved.TimeBest);
			Assert.Equal(LevelState.Unlocked, Saved(GameDifficulty.Normal)[0].LevelState);
			Assert.Equal(0, Saved(GameDifficulty.Kids)[1].ScoreBest);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void FinishingAfterTheScoresWereReloadedKeepsTheSavedProgress()
		{
			GameConfigDataManager.Instance.Config.TimeSettings.TimeLimitMultiplier = 2f;
			SaveGold(0);
			Scene();
			Play(60f, Vector3.zero);
			// Clearing the cache mid-game makes the finish reload the scores before saving, and
			// level 0's gold record must survive that.
			LevelScoreDataManager.Instance.ClearScoresCache();

			FinishAt(70f);

			Assert.Equal(3, Saved(GameDifficulty.Normal)[0].StarCount);
			Assert.Equal(2, Saved(GameDifficulty.Normal)[1].StarCount);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// Against a saved best of 5000 points, 3 stars and 60 s, only the 50 s run (6000 points)
		/// beats it. The saved stars stay 3, and the saved time is the lower of the run's time and
		/// 60 s, so each best is kept on its own.
		/// </summary>
		[Theory]
		[InlineData(50f, 6000, 3, true, 3)]
		[InlineData(80f, 3750, 2, false, 3)]
		[InlineData(100f, 3000, 1, false, 3)]
		public void AnotherRunIsAHighscoreOnlyWhenItBeatsTheSavedBest(float seconds, int score, int stars, bool highscore, int savedStars)
		{
			GameConfigDataManager.Instance.Config.TimeSettings.TimeLimitMultiplier = 2f;
			SaveGold(1);
			Scene();
			Play(60f, Vector3.zero);

			FinishAt(seconds);

			Assert.Equal(score, Game.Score.finalScore);
			Assert.Equal(stars, Game.Score.StarCount);
			Assert.False(Game.Score.isFirst);
			Assert.Equal(highscore, Game.Score.isHighscore);
			LevelScoreData saved = Saved(GameDifficulty.Normal)[1];
			Assert.Equal(highscore ? score : 5000, saved.ScoreBest);
			Assert.Equal(savedStars, saved.StarCount);
			Assert.Equal(Mathf.Min(seconds, 60f), saved.TimeBest);
		}
	}
}
