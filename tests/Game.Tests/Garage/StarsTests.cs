/*
 * Checks that stars earned across levels unlock the Kids item once they reach its requirement,
 * showing the mode element and opening the congratulation menu. The constructor clears three more
 * singletons, registers two empty level assets and sets the Kids star requirement to 5, which
 * Dispose removes again. FinishLevel writes a star count into the saved scores and calls
 * GameManager's private ShowEndScreen by reflection.
 */
using System.Reflection;
using IAP;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Garage
{
	public class StarsTests : GarageTest
	{
		readonly int kidsStars;

		public StarsTests()
		{
			// These singletons are reset on top of those GarageTest clears, so each test loads
			// settings and scores anew.
			foreach (System.Type type in new[] { typeof(GameSettings), typeof(LevelDataManager), typeof(LevelScoreDataManager) })
				type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Resources.Register("Levels/Template/level01", new TextAsset("") { name = "level01" });
			Resources.Register("Levels/Template/level02", new TextAsset("") { name = "level02" });
			IAPStoreData.starRequirements[IAPItemID.iap_level_Kids] = kidsStars = 5;
		}

		public override void Dispose()
		{
			// starRequirements is static and outlives the test, so the added entry is removed
			// before the base cleanup.
			IAPStoreData.starRequirements.Remove(IAPItemID.iap_level_Kids);
			base.Dispose();
		}

		static void FinishLevel(GameManager game, int level, int stars)
		{
			var scores = LevelScoreDataManager.Instance.LoadModeScores(GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
			scores[level].StarCount = stars;
			LevelScoreDataManager.Instance.SaveModeScores(scores, GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
			typeof(GameManager).GetMethod("ShowEndScreen", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
			PlayerLoop.Frames(2);
		}

		[Fact]
		public void StarsEarnedInLevelsUnlockTheItemAndOpenItsMenu()
		{
			GuiCamera();
			MenuWindow congratulations = Window("StarUnlockCongratulations");
			Make("StarUnlock", typeof(OpenMenuOnStarUnlock)).GetComponent<OpenMenuOnStarUnlock>().itemID = IAPItemID.iap_level_Kids;
			GameObject mode = Inactive("KidsMode", typeof(ShowElementWithIAPAndStars), typeof(StarOrIAPCondition));
			mode.GetComponent<ShowElementWithIAPAndStars>().itemID = IAPItemID.iap_level_Kids;
			mode.GetComponent<StarOrIAPCondition>().itemID = IAPItemID.iap_level_Kids;
			mode.GetComponent<StarOrIAPCondition>().menuPopupName = "StarUnlockCongratulations";
			mode.SetActive(true);
			GameSettings.Instance.levelSettings.GameplayType = GameplayType.AsyncMultiplayer;
			GameObject level = Inactive("Game");
			GameObject gameObject = new GameObject("GameManager");
			gameObject.transform.parent = level.transform;
			GameManager game = gameObject.AddComponent<GameManager>();
			// The GameManager is disabled so that only the reflected ShowEndScreen call drives the
			// end of a level.
			game.enabled = false;
			GameObject recorder = new GameObject("GameStateRecorder");
			recorder.transform.parent = level.transform;
			recorder.AddComponent<ParkingGame.GameStateRecorder>();
			level.SetActive(true);
			PlayerLoop.Frames(2);
			Assert.False(mode.activeSelf);

			// Three stars stay under the requirement of 5. Adding two from level 1 reaches exactly
			// 5, so the element appears, the condition holds, the menu opens and the star currency
			// reads 5.
			FinishLevel(game, 0, 3);
			Assert.False(mode.activeSelf);
			Assert.NotEqual(MenuWindow.MenuState.Open, congratulations.CurrentMenuState);

			FinishLevel(game, 1, 2);
			Assert.True(mode.activeSelf);
			Assert.True(mode.GetComponent<StarOrIAPCondition>().IsFullfiled());
			Assert.Equal(MenuWindow.MenuState.Open, congratulations.CurrentMenuState);
			Assert.Equal(kidsStars, StoreManager.Instance.GetCurencyStarCount());
		}
	}
}
