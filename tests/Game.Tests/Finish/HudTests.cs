/*
 * Checks the in-level HUD: the clock, target time, progress bars and star bar as time runs against
 * a 60 s target, and the comfort bar that replaces the clock when scoring by comfort. Each
 * component is added with its fields set before it wakes. Play then starts the level, and the test
 * moves ElapsedTime and runs a frame before reading labels, bar scales and star objects.
 */
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class HudTests : FinishTest
	{
		static exSpriteFont Font(string name)
		{
			return new GameObject(name, typeof(exSpriteFont)).GetComponent<exSpriteFont>();
		}

		/// <summary>
		/// One star slot of the stars bar: its animation plus the on and off objects that show
		/// whether the star is still within reach.
		/// </summary>
		static StarsBar.Star Star(int i)
		{
			return new StarsBar.Star
			{
				starAnimation = new GameObject("StarAnimation" + i, typeof(GameObjectAnimation)).GetComponent<GameObjectAnimation>(),
				starOn = new GameObject("StarOn" + i),
				starOff = new GameObject("StarOff" + i)
			};
		}

		[Fact]
		public void RunningTimeTargetAndTheStarsStillWithinReachAreShown()
		{
			GameConfigDataManager.Instance.Config.TimeSettings.TimeLimitMultiplier = 2f;
			Scene();
			StarsBar.Star[] stars = { Star(0), Star(1), Star(2) };
			exSpriteFont clock = Font("Clock");
			Add<StarsBar>("StarsBar", s =>
			{
				s.elapsedTime = clock;
				s.stars = stars;
			});
			Transform timeBar = new GameObject("TimeBar").transform;
			Add<TimeProgressBar>("TimeProgress", t => t.bar = timeBar);
			Transform targetBar = new GameObject("TargetBar").transform;
			exSpriteAnimation targetStar = new GameObject("TargetStar", typeof(exSpriteAnimation)).GetComponent<exSpriteAnimation>();
			Add<ProgressBar>("Progress", p =>
			{
				p.bar = targetBar;
				p.stars = new[] { targetStar };
			});
			Transform steadyBar = new GameObject("SteadyBar", typeof(MeshRenderer)).transform;
			Add<ProgressBarSteady>("Steady", p =>
			{
				p.bar = steadyBar;
				p.star = new GameObject("SteadyStar", typeof(exSpriteAnimation), typeof(GameObjectAnimation)).GetComponent<exSpriteAnimation>();
				p.starHighlight = new GameObject("Highlight", typeof(exSprite)).GetComponent<exSprite>();
			});
			exSpriteFont target = Add<TargetTime>("TargetTime", t =>
			{
				t.gameObject.AddComponent<exSpriteFont>();
				t.label = t.gameObject.AddComponent<Label>();
			}).GetComponent<exSpriteFont>();
			Play(60f, Vector3.zero);

			Assert.Equal(TextUtils.TimeFormater(60f), target.text);
			Assert.True(stars[2].starOn.activeSelf);
			// At 30 s elapsed the time bar stays at full scale, while the target and steady bars
			// are expected near 0.833 and 0.75.
			Game.ElapsedTime = 30f;
			PlayerLoop.Frame();
			Assert.Equal(TextUtils.TimeFormater(Game.TimeLeft), clock.text);
			Assert.Equal(0.833f, targetBar.localScale.x, 2);
			Assert.Equal(0.75f, steadyBar.localScale.x, 2);
			Assert.Equal(1f, timeBar.localScale.x);

			// Multiplier 2 makes about 120 s available, so 70 s elapsed leaves TimeLeft near 50
			// and the time bar at 50/60. Passing the 60 s target turns the third star off while
			// the second stays on.
			Game.ElapsedTime = 70f;
			PlayerLoop.Frame();
			Assert.Equal(TextUtils.TimeFormater(Game.TimeLeft), clock.text);
			Assert.InRange(Game.TimeLeft, 49.9f, 50f);
			Assert.Equal(Game.TimeLeft / 60f, timeBar.localScale.x, 3);
			Assert.False(stars[2].starOn.activeSelf);
			Assert.True(stars[2].starOff.activeSelf);
			Assert.True(stars[1].starOn.activeSelf);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void ComfortLevelShowsItsPointsInsteadOfTheClockAndScoresThem()
		{
			GameConfigDataManager.Instance.Config.ScoringMode = ScoringMode.Comfort;
			Scene();
			exSpriteFont points = Font("Points");
			ComfortBar bar = Add<ComfortBar>("ComfortBar", c => c.scores = points);
			StarsBar starsBar = Add<StarsBar>("StarsBar", s =>
			{
				s.elapsedTime = Font("Clock");
				s.stars = new[] { Star(0) };
			});
			ComfortPoints comfort = Add<ComfortPoints>("ComfortPoints", c =>
			{
				c.objectsToDisableOnCutScene = new GameObject[0];
				// Starting at 85 in a 0 to 100 range, the bar shows 85, and the final comfort
				// score is 85 with three stars.
				c.startPoints = 85f;
				c.minPoints = 0f;
				c.maxPoints = 100f;
			});
			Play(60f, Vector3.zero);
			PlayerLoop.Frame();

			Assert.True(bar.gameObject.activeSelf);
			Assert.False(starsBar.gameObject.activeSelf);
			Assert.Equal("85", points.text);

			Game.PlayEndGameAnimation();
			Assert.IsType<ComfortScore>(Game.Score);
			Assert.Equal(85, Game.Score.finalScore);
			Assert.Equal(3, Game.Score.StarCount);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
