/*
 * Checks level unlocking and mission counters against the saved scores of the Template mode. Saved
 * clears the score cache before loading, so assertions see what was persisted rather than a cached
 * list. SaveStars writes starred, unlocked entries for Normal with Car0. The tests cover unlocking
 * the next level from the end screen, unlocking everything, unlocking by vehicle, and the two
 * mission count displays.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class ProgressTests : FinishTest
	{
		static List<LevelScoreData> Saved(GameDifficulty difficulty, VehicleType vehicle = VehicleType.Car0)
		{
			LevelScoreDataManager.Instance.ClearScoresCache();
			return LevelScoreDataManager.Instance.LoadModeScores(GameMode.Template, difficulty, vehicle);
		}

		/// <summary>
		/// Overwrites the first stars.Length levels with unlocked entries whose best score is 1000
		/// per star; for example, SaveStars(2, 0, 0) gives level 0 two stars and 2000 points and
		/// gives levels 1 and 2 none.
		/// </summary>
		static void SaveStars(params int[] stars)
		{
			List<LevelScoreData> scores = LevelScoreDataManager.Instance.LoadModeScores(GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
			for (int i = 0; i < stars.Length; i++)
				scores[i] = new LevelScoreData { LevelState = LevelState.Unlocked, StarCount = stars[i], ScoreBest = stars[i] * 1000 };
			LevelScoreDataManager.Instance.SaveModeScores(scores, GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
		}

		[Fact]
		public void SkipButtonOnTheEndScreenUnlocksTheNextLevel()
		{
			Scene();
			UnlockNextLevelCommand skip = ButtonWith<UnlockNextLevelCommand>("Skip", new Vector3(-2f, -2f, 0f));
			SkipButtonDisabler nextShown = Add<SkipButtonDisabler>("NextButton", d => d.state = true);
			List<int> unlocked = new List<int>();
			// Collects the index of each unlocked level, so the assertion below requires exactly
			// one unlock, of level 2.
			LevelScoreDataManager.Instance.LevelUnlocked += (mode, difficulty, vehicle, index) => unlocked.Add(index);
			Play(60f, Vector3.zero);
			// Finishing after 30 s still leaves the next level locked, so the next button stays
			// hidden until the skip tap.
			Game.ElapsedTime = 30f;
			Game.PlayEndGameAnimation();
			PlayerLoop.Seconds(2f);
			Assert.False(Game.NextUnlocked);
			Assert.False(nextShown.gameObject.activeSelf);

			Tap(new Vector3(-2f, -2f, 0f));

			Assert.Equal(new[] { 2 }, unlocked);
			// Only Normal, the difficulty being played, gains the unlock; Kids keeps level 2
			// locked.
			Assert.Equal(LevelState.Unlocked, Saved(GameDifficulty.Normal)[2].LevelState);
			Assert.Equal(LevelState.Locked, Saved(GameDifficulty.Kids)[2].LevelState);
			Assert.True(Game.NextUnlocked);
			// The unlock also sets NextUnlocked, shows the next button and hides the skip button
			// itself.
			Assert.True(nextShown.gameObject.activeSelf);
			Assert.False(skip.gameObject.activeSelf);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void UnlockAllButtonUnlocksEveryLevelOfEveryDifficulty()
		{
			Scene();
			// The unlock-all button is tapped with no level played; one event is expected, and
			// every Car5 level for both Normal and Baby is checked.
			ButtonWith<UnlockAllLevelsCommand>("UnlockAll", new Vector3(2f, 0f, 0f));
			int all = 0;
			LevelScoreDataManager.Instance.AllLevelsUnlocked += () => all++;
			PlayerLoop.Frame();

			Tap(new Vector3(2f, 0f, 0f));

			Assert.Equal(1, all);
			foreach (GameDifficulty difficulty in new[] { GameDifficulty.Normal, GameDifficulty.Baby })
				Assert.All(Saved(difficulty, VehicleType.Car5), s => Assert.Equal(LevelState.Unlocked, s.LevelState));
		}

		[Fact]
		public void BuyingAVehicleUnlocksTheLevelsDrivenWithIt()
		{
			ModeConfig(0, VehicleType.Car0, VehicleType.Car1, VehicleType.Car2);

			LevelScoreDataManager.Instance.UnlockLevelsWithVehicleType(VehicleType.Car1);

			List<LevelScoreData> kids = Saved(GameDifficulty.Kids);
			// After Car1 is bought, Kids levels 0 and 1 are expected unlocked, while level 2,
			// listed with Car2, stays locked.
			Assert.Equal(new[] { LevelState.Unlocked, LevelState.Unlocked, LevelState.Locked }, new[] { kids[0].LevelState, kids[1].LevelState, kids[2].LevelState });
		}

		[Fact]
		public void MissionCountShowsTheLevelsWithStarsOfTheModeAndRefreshesWhenALevelEnds()
		{
			SaveStars(2, 0, 0);
			Scene();
			exSpriteFont title = new GameObject("Title", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
			GameObject images = new GameObject("Images");
			GameObject car0 = new GameObject("Car0");
			car0.transform.parent = images.transform;
			new GameObject("Car1").transform.parent = images.transform;
			// The counter fills as soon as it is added: SaveStars(2, 0, 0) leaves one of three
			// levels with stars, giving 1/3 plus the appendix.
			Add<MissionCountForCurrentGameMode>("Missions", m =>
			{
				m.title = title;
				m.titleAppendix = " missions";
				m.imagesParent = images.transform;
			});
			Assert.Equal("1/3 missions", title.text);
			Assert.True(car0.activeSelf);

			Play(60f, Vector3.zero);
			Game.ElapsedTime = 30f;
			Game.PlayEndGameAnimation();
			PlayerLoop.Seconds(2f);

			// Finishing the played level gives it stars too, and the counter refreshes by itself
			// to 2/3.
			Assert.Equal("2/3 missions", title.text);
		}

		[Theory]
		[InlineData(VehicleType.Car0, false, "1/2")]
		[InlineData(VehicleType.Car1, true, null)]
		public void VehicleMissionCountShowsItsPassedLevelsOrItsLock(VehicleType vehicle, bool locked, string text)
		{
			// Levels 0 and 2 are listed with Car0 and level 1 with Car1. With stars 1, 3 and 0,
			// Car0 has passed one of its two levels, shown as 1/2, while Car1 is expected to show
			// only its lock.
			ModeConfig(0, VehicleType.Car0, VehicleType.Car1, VehicleType.Car0);
			SaveStars(1, 3, 0);
			exSpriteFont count = new GameObject("Count", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
			GameObject open = new GameObject("Unlocked");
			GameObject closed = new GameObject("Locked");
			Add<MissionCountForSpecifiedVehicle>("Vehicle", m =>
			{
				m.gameObject.AddComponent<GarageVehicleTypeID>().vehicleType = vehicle;
				m.spriteText = count;
				m.stateUnlocked = open;
				m.stateLocked = closed;
			});
			PlayerLoop.Frame();

			Assert.Equal(locked, closed.activeSelf);
			Assert.Equal(!locked, open.activeSelf);
			if (text != null) Assert.Equal(text, count.text);
		}
	}
}
