/*
 * Drives crash handling during a level. A crash either pauses the game behind the crash menu,
 * gives another go with protection, or ends the game, depending on difficulty, the remote interval
 * and the config. Tests crash either through the car's collision message or by calling HandleCrash
 * directly. They follow the game state, the time scale, the protection seconds raised and the
 * ShouldGameEnd results.
 */
using System.Collections.Generic;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class CrashTests : FinishTest
	{
		const string CrashMenu = "CrashVideoAdMenu";

		/// <summary>The car hitting a wall, as physics reports the collision to it.</summary>
		void Crash()
		{
			GameObject wall = new GameObject("Wall", typeof(BoxCollider));
			Car.gameObject.SendMessage("OnCollisionEnter", new Collision(wall.GetComponent<Collider>(), new Vector3(0f, 0f, -8f),
				new ContactPoint(Car.transform.position, Vector3.back, null, wall.GetComponent<Collider>())));
		}

		[Fact]
		public void CrashOpensTheCrashMenuAndContinuingAddsTheTimeBonusAndProtection()
		{
			Scene();
			Window(CrashMenu);
			List<float> protection = new List<float>();
			CrashHandling.Instance.InvulnerabilityStarted += seconds => protection.Add(seconds);
			Play(60f, Vector3.zero);
			Game.ElapsedTime = 55f;

			Crash();
			// The frame lets crash handling open its menu; until a choice is made the game waits
			// in CheckingContinue with time scale 0.
			PlayerLoop.Frame();
			Assert.Equal(GameState.CheckingContinue, Game.GameState);
			Assert.True(IsOpen(CrashMenu));
			Assert.Equal(0f, Time.timeScale);

			CrashHandling.Instance.ContinueGame();
			Assert.Equal(GameState.Playing, Game.GameState);
			// Continuing from 55 s elapsed of a 60 s target leaves 10 s on the clock, bonus
			// included, and starts a single 6-second protection.
			Assert.Equal(10f, Game.TimeLeft, 2);
			Assert.Equal(new[] { 6f }, protection);
			Assert.Equal(1f, Time.timeScale);

			// One second into the protection a crash is ignored; seven seconds after continuing it
			// has run out, and the next crash asks again.
			PlayerLoop.Seconds(1f);
			Crash();
			Assert.Equal(GameState.Playing, Game.GameState);
			PlayerLoop.Seconds(6f);
			Crash();
			Assert.Equal(GameState.CheckingContinue, Game.GameState);
			CrashHandling.Instance.EndGame();
			Assert.Equal(GameState.EndGameAnimation, Game.GameState);
			Assert.Equal(GameResult.Failed, Game.GameResult);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void OnBabyACrashGivesAnotherGoWithProtectionInsteadOfTheCrashMenu()
		{
			Settings.GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Baby;
			Scene();
			Window(CrashMenu);
			List<float> protection = new List<float>();
			CrashHandling.Instance.InvulnerabilityStarted += seconds => protection.Add(seconds);
			Play(60f, Vector3.zero);

			Crash();
			PlayerLoop.Frame();
			Assert.False(IsOpen(CrashMenu));
			Assert.Equal(GameState.Playing, Game.GameState);
			Assert.Equal(new[] { 6f }, protection);

			PlayerLoop.Seconds(7f);
			Crash();
			Assert.Equal(GameState.Playing, Game.GameState);
			Assert.Equal(new[] { 6f, 6f }, protection);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData("1", new[] { true, true, true })]
		[InlineData("2", new[] { false, true, false })]
		[InlineData("0", new[] { false, false, false })]
		public void TheCrashMenuIsOfferedEveryRemoteIntervalCrashesOtherwiseTheGameEnds(string interval, bool[] offered)
		{
			Scene();
			Window(CrashMenu);
			PluginManager.Instance.RemoteParameters[RemoteParamName.CRASH_AD_POPUP_INTERVAL.ToString()] = interval;
			List<CrashHandling.CrashHandlingResult> results = new List<CrashHandling.CrashHandlingResult>();
			CrashHandling.Instance.ShouldGameEnd += r => results.Add(r);
			Play(60f, Vector3.zero);

			List<bool> shown = new List<bool>();
			// Each pass is one crash: with interval 1 the menu comes on every crash, with 2 only
			// on the second of three, and with 0 never.
			foreach (bool unused in offered)
			{
				results.Clear();
				CrashHandling.Instance.HandleCrash(CrashHandling.CrashContext.RegularCrash);
				shown.Add(IsOpen(CrashMenu));
				// While the menu is up no result is raised; ending the game from it raises
				// EndGame, so each pass ends with exactly that one result.
				if (IsOpen(CrashMenu))
				{
					Assert.Empty(results);
					CrashHandling.Instance.EndGame();
					MenuManager.Instance.CloseMenu(CrashMenu, false);
				}
				Assert.Equal(new[] { CrashHandling.CrashHandlingResult.EndGame }, results);
			}

			Assert.Equal(offered, shown);
		}

		[Theory]
		[InlineData(false, CrashHandling.CrashContext.RegularCrash, false, false)]
		[InlineData(false, CrashHandling.CrashContext.CruelCrash, false, true)]
		[InlineData(true, CrashHandling.CrashContext.RegularCrash, true, false)]
		[InlineData(true, CrashHandling.CrashContext.EndAreaCrash, true, true)]
		public void CrashesCountOnlyWhereTheConfigSaysAndNotWhileProtected(bool endGameAtCrash, CrashHandling.CrashContext context, bool protectedNow, bool handled)
		{
			GameConfigDataManager.Instance.Config.EndGameAtCrash = endGameAtCrash;
			Scene();
			Window(CrashMenu);
			List<CrashHandling.CrashHandlingResult> results = new List<CrashHandling.CrashHandlingResult>();
			CrashHandling.Instance.ShouldGameEnd += r => results.Add(r);
			Play(60f, Vector3.zero);
			// Protection comes from a handled crash that was continued; the menu is closed and its
			// results cleared so that only the crash below is checked.
			if (protectedNow)
			{
				CrashHandling.Instance.HandleCrash(CrashHandling.CrashContext.RegularCrash);
				CrashHandling.Instance.ContinueGame();
				MenuManager.Instance.CloseMenu(CrashMenu, false);
				results.Clear();
				Assert.True(CrashHandling.Instance.CrashProtectionActive());
			}

			CrashHandling.Instance.HandleCrash(context);

			Assert.Equal(handled, IsOpen(CrashMenu));
			// An unhandled crash leaves the menu shut and reports ContinueGame; a handled one
			// opens the menu and reports nothing yet. A cruel crash is handled even with
			// EndGameAtCrash off, and an end-area crash is handled even under protection.
			Assert.Equal(handled ? new CrashHandling.CrashHandlingResult[0] : new[] { CrashHandling.CrashHandlingResult.ContinueGame }, results);
		}
	}
}
