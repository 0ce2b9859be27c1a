/*
 * Covers what the end screen does once a level is over: counting up the time and score, the stars
 * and sounds, the comment labels, the coins paid and offered, and the failed-level view. Each test
 * builds the screen pieces it needs with their fields filled before they wake and plays level02
 * against a 60 s target. It then sets the elapsed time, runs the end animation and lets frames
 * pass before reading texts, PlayerPrefs coins and the clips still playing.
 */
using System.Collections.Generic;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class EndScreenTests : FinishTest
	{
		EndScreen screen;
		AudioSource[] speakers;

		static exSpriteFont Font(string name)
		{
			return new GameObject(name, typeof(exSpriteFont)).GetComponent<exSpriteFont>();
		}

		/// <summary>The audio manager with its music and effect sources, and the game's sounds as clips named after them.</summary>
		void Audio()
		{
			// Each sound's clip is registered under Audio/Sound/GUI with a lowercase file name,
			// except Lowscore as score and Coins kept capitalised. The clip is named after the
			// Sound value, which is what Played reports.
			foreach (Sound sound in new[] { Sound.Fail, Sound.Highscore, Sound.Lowscore, Sound.Star1, Sound.Star2, Sound.Star3, Sound.Star4, Sound.Coins })
			{
				string file = sound == Sound.Lowscore ? "score" : sound.ToString().ToLower();
				Resources.Register("Audio/Sound/GUI/" + (sound == Sound.Coins ? "Coins" : file), new AudioClip { name = sound.ToString() });
			}
			AudioManager audio = Add<AudioManager>("Audio", a =>
			{
				for (int i = 0; i < 12; i++) a.gameObject.AddComponent<AudioSource>();
			});
			speakers = audio.GetComponents<AudioSource>();
		}

		List<string> Played()
		{
			List<string> sounds = new List<string>();
			// Starts at 1, so the first source is never reported; sorting makes the result
			// independent of the order the sounds started in.
			for (int i = 1; i < speakers.Length; i++)
				if (speakers[i].isPlaying && speakers[i].clip != null) sounds.Add(speakers[i].clip.name);
			sounds.Sort();
			return sounds;
		}

		/// <summary>The end screen as the scene holds it, with its texts, stars, fail sign and button panels.</summary>
		void EndScreen()
		{
			// Every reference the screen uses is filled while its object is still inactive, since
			// Add activates it only after setup.
			screen = Add<EndScreen>("EndScreen", e =>
			{
				e.gameObject.AddComponent<BoxCollider>();
				e.gameObject.AddComponent<ObserverCollider>();
				e.timeFont = Font("Time");
				e.timeScoreFont = Font("Score");
				e.targetTime = Font("Target");
				e.personalBest = Font("Best");
				e.worldRank = Font("Rank");
				e.levelName = new GameObject("LevelName", typeof(TextMesh)).GetComponent<TextMesh>();
				e.stars = new EndScreen.Stars { star1 = new GameObject("Star1"), star2 = new GameObject("Star2"), star3 = new GameObject("Star3") };
				e.failSign = new GameObject("Fail", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
				e.buttonsSuccess = new GameObject("ButtonsSuccess");
				e.buttonsFailure = new GameObject("ButtonsFailure");
				e.elementsSuccess = new GameObject("Success");
				e.elementsFailure = new GameObject("Failure");
				e.Button = new GameObject("ResultButton");
				e.result = new GameObject("Result");
			});
		}

		static T Commented<T>(string name) where T : Component
		{
			return Add<T>(name, c =>
			{
				c.gameObject.AddComponent<exSpriteFont>();
				c.gameObject.AddComponent<Label>();
			});
		}

		[Fact]
		public void EndScreenCountsUpTheResultAwardsStarsSoundsCommentsAndTheCoinReward()
		{
			ModeConfig(100);
			Scene();
			Audio();
			EndScreen();
			SetTimeComment time = Commented<SetTimeComment>("TimeComment");
			time.gameObject.AddComponent<TimeComments>();
			SetTotalComment total = Commented<SetTotalComment>("TotalComment");
			total.gameObject.AddComponent<TotalComments>();
			AddCurrencyRewardAtEndOfGame reward = Add<AddCurrencyRewardAtEndOfGame>("Reward", r =>
			{
				r.totalNum = new GameObject("Coins", typeof(TextMesh)).GetComponent<TextMesh>();
				r.doubleRewardButton = new GameObject("DoubleReward");
				r.notEarnedGoldYetObject = new GameObject("NotGoldYet");
			});
			TextMesh shownReward = Add<ShowCurrencyRewardAtEndScreen>("ShownReward", s => s.currency = new GameObject("Reward", typeof(TextMesh)).GetComponent<TextMesh>()).currency;
			// 40 coins are saved before the level; the 100 reward set by ModeConfig should bring
			// the total to 140.
			PlayerPrefs.SetInt(Gemm.totalCoins, 40);
			Play(60f, Vector3.zero);

			Game.ElapsedTime = 42.5f;
			Game.PlayEndGameAnimation();
			// Two seconds of end animation reach the end screen, which sets time scale to 0; the
			// five further seconds still let the counting up finish.
			PlayerLoop.Seconds(2f);
			Assert.Equal(GameState.EndGameScreen, Game.GameState);
			Assert.Equal(0f, Time.timeScale);
			PlayerLoop.Seconds(5f);

			Assert.Equal(TextUtils.TimeFormater(42.5f), screen.timeFont.text);
			Assert.Equal(TextUtils.TimeFormater(60f), screen.targetTime.text);
			Assert.Equal(TextUtils.TimeFormater(42.5f), screen.personalBest.text);
			Assert.Equal("7059", screen.timeScoreFont.text);
			Assert.Equal("任务2", screen.levelName.text);
			// 42.5 s against the 60 s target earns the third star, shown at full scale, along with
			// the success elements rather than the fail sign.
			Assert.True(screen.stars.star3.activeSelf && screen.stars.star3.transform.localScale == Vector3.one);
			Assert.True(screen.elementsSuccess.activeSelf);
			Assert.False(screen.failSign.gameObject.activeSelf);
			Assert.Equal(new[] { "Highscore", "Lowscore", "Star1", "Star2", "Star3" }, Played());

			// The labels must hold texts from the first time-comment set and the fourth
			// total-comment set.
			Assert.Contains(time.label.Text, new TimeComments().comments[0]);
			Assert.Contains(total.label.Text, new TotalComments().comments[3]);

			Assert.Equal(140, PlayerPrefs.GetInt(Gemm.totalCoins));
			Assert.Equal("140", reward.totalNum.text);
			Assert.Equal("100", shownReward.text);
			Assert.True(reward.doubleRewardButton.activeSelf);
			Assert.False(reward.notEarnedGoldYetObject.activeSelf);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void AWatchedDoubleCoinsVideoPaysTheRewardOnceMore()
		{
			ModeConfig(100);
			Scene();
			Add<AddCurrencyRewardAtEndOfGame>("Reward", r => r.totalNum = new GameObject("Coins", typeof(TextMesh)).GetComponent<TextMesh>());
			ButtonWith<AddCurrencyCommand>("DoubleCoins", new Vector3(3f, -3f, 0f));
			PlayerPrefs.SetInt(Gemm.totalCoins, 40);
			Play(60f, Vector3.zero);
			Game.ElapsedTime = 42.5f;
			Game.PlayEndGameAnimation();
			PlayerLoop.Seconds(2f);
			Assert.Equal(140, PlayerPrefs.GetInt(Gemm.totalCoins));

			Tap(new Vector3(3f, -3f, 0f));
			// The tap alone pays nothing; the successful video callback pays the 100 reward a
			// second time, taking 140 to 240.
			ASCSDKInterface.Instance.OnVideoCallBack(CallBackStatus.SUCCEED);

			Assert.Equal(240, PlayerPrefs.GetInt(Gemm.totalCoins));
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(0, 70f, 2, 50)]
		[InlineData(2, 70f, 2, 0)]
		[InlineData(1, 50f, 3, 75)]
		[InlineData(3, 50f, 3, 0)]
		public void CoinsArePaidOnlyForNewlyEarnedStars(int savedStars, float seconds, int stars, int coins)
		{
			// With time multiplier 2 and a 60 s target, 70 s earns two stars and 50 s earns three.
			// The saved stars of level02 (index 1) decide the pay: going from 0 to 2 stars gives
			// 50, from 1 to 3 gives 75, and no new star gives nothing.
			GameConfigDataManager.Instance.Config.TimeSettings.TimeLimitMultiplier = 2f;
			ModeConfig(100);
			List<LevelScoreData> scores = LevelScoreDataManager.Instance.LoadModeScores(GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
			scores[1] = new LevelScoreData { LevelState = LevelState.Unlocked, StarCount = savedStars, ScoreBest = 100 };
			LevelScoreDataManager.Instance.SaveModeScores(scores, GameMode.Template, GameDifficulty.Normal, VehicleType.Car0);
			Scene();
			List<int> rewards = new List<int>();
			AddCurrencyRewardAtEndOfGame reward = Add<AddCurrencyRewardAtEndOfGame>("Reward", r => r.totalNum = new GameObject("Coins", typeof(TextMesh)).GetComponent<TextMesh>());
			// Collected so the test can check the reward was calculated exactly once, with the
			// amount that was paid.
			reward.CurrencyRewardCalculated += (amount, alreadyMax) => rewards.Add(amount);
			Play(60f, Vector3.zero);

			Game.ElapsedTime = seconds;
			Game.PlayEndGameAnimation();
			PlayerLoop.Seconds(2f);

			Assert.Equal(stars, Game.Score.StarCount);
			Assert.Equal(coins, PlayerPrefs.GetInt(Gemm.totalCoins));
			Assert.Equal(new[] { coins }, rewards);
		}

		[Fact]
		public void RewardOnOfferGrowsWithTheLatestUnlockedVehicle()
		{
			ModeConfig(100, VehicleType.Car0, VehicleType.Car1, VehicleType.Car2);
			DisplayItemCount count = Add<DisplayItemCount>("Offer", d =>
			{
				d.gameObject.AddComponent<exSpriteFont>();
				d.label = d.gameObject.AddComponent<Label>();
				d.animate = false;
			});
			Add<DisplayCurrencyRewardCount>("RewardOffer", r =>
			{
				r.currencyReward = 30;
				r.itemCountDisplay = new[] { count, null };
			});
			PlayerLoop.Frame();
			// The offer reads 30 before any purchase; the forced purchase is expected to raise it
			// to 90 without another frame.
			Assert.Equal(30, count.Count);

			IAP.StoreManager.Instance.ForceUnlockFakeIAP(IAP.IAPItemID.iap_unlock_car_800);

			Assert.Equal(90, count.Count);
		}

		[Fact]
		public void FailedLevelShowsTheFailSignAndItsSoundWithoutStars()
		{
			Scene();
			Audio();
			EndScreen();
			Play(60f, Vector3.zero);

			Game.ElapsedTime = 12f;
			// Failing skips the stars and the best time: personal best reads N/A and only the Fail
			// clip plays.
			Game.PlayEndGameAnimation(GameResult.Failed);
			PlayerLoop.Seconds(6f);

			Assert.True(screen.failSign.gameObject.activeSelf);
			Assert.True(screen.elementsFailure.activeSelf);
			Assert.True(screen.buttonsFailure.activeSelf);
			Assert.False(screen.stars.star1.activeSelf);
			Assert.Equal("N/A", screen.personalBest.text);
			Assert.Equal(new[] { "Fail" }, Played());
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
