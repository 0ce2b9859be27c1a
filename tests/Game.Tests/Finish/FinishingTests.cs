/*
 * Tests that waypoints, checkpoints, precise-parking places, leaving the city and a finish button
 * each end a level or hold it in play. Every test first builds the scene, then creates its level
 * elements with fields set before they wake, then starts play. It then drives the outcome by
 * entering triggers, tapping or stepping frames, and checks the game state, result and stars. Any
 * exception the player loop caught fails the test.
 */
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class FinishingTests : FinishTest
	{
		/// <summary>The waypoint marker prefab the level's waypoints load.</summary>
		static void WaypointVisualPrefab()
		{
			// The marker is parented under an inactive holder, so it does not wake and stays a
			// template until the level's waypoints load it from the registered path.
			GameObject holder = new GameObject("Prefabs");
			holder.SetActive(false);
			GameObject visual = new GameObject("waypoint", typeof(WaypointVisual), typeof(MeshRenderer));
			visual.transform.parent = holder.transform;
			Resources.Register("Prefabs/Particles/waypoint", visual);
		}

		[Fact]
		public void WaypointsInOrderThenTheFinishZoneEndTheLevelThroughTheEndAnimation()
		{
			Scene();
			WaypointVisualPrefab();
			Waypoint first = Element<Waypoint>("First", new Vector3(0f, 0f, 20f), Vector3.one * 4f, w => w.index = 0);
			// This label is given to the second waypoint, which sets its text at start but keeps
			// it hidden until the waypoint becomes active.
			exSpriteFont label = new GameObject("Label", typeof(exSpriteFont)).GetComponent<exSpriteFont>();
			LabeledWaypoint second = Element<LabeledWaypoint>("Second", new Vector3(0f, 0f, 40f), Vector3.one * 4f, w =>
			{
				w.index = 1;
				w.message = LabeledWaypoint.Message.Message2;
				w.font = label;
			});
			EnterZoneFinish zone = Element<EnterZoneFinish>("Finish", new Vector3(0f, 0f, 60f), new Vector3(6f, 2f, 8f));
			List<string> visits = new List<string>();
			int allVisited = 0;
			WaypointManager.Instance.WaypointVisited += (w, inOrder) => visits.Add(w.name + ":" + inOrder);
			WaypointManager.Instance.allWaypointsVisited += () => allVisited++;
			bool finished = false;
			Game.GameFinished += () => finished = true;
			Play(60f, Vector3.zero);

			Assert.Same(first, WaypointManager.Instance.ActiveWaypoint);
			Assert.True(first.waypointVisualInstance.Enabled);
			Assert.False(second.waypointVisualInstance.Enabled);
			Assert.Equal("Msg 2", label.text);
			Assert.False(label.gameObject.activeSelf);

			// The second waypoint and the finish zone are entered before the first. This checks
			// that an out-of-order visit raises no visit event and that the zone cannot end the
			// level while waypoints remain.
			Enter(second);
			Enter(zone);
			PlayerLoop.Frames(3);
			Assert.Empty(visits);
			Assert.Equal(GameState.Playing, Game.GameState);

			// Entering the first waypoint makes the second active, which shows its label at full
			// alpha.
			Enter(first);
			Assert.True(label.gameObject.activeSelf);
			Assert.Equal(1f, label.topColor.a);
			Enter(second);
			// Each visit is recorded as name:inOrder, and the all-visited event fires exactly
			// once.
			Assert.Equal(new[] { "First:True", "Second:True" }, visits);
			Assert.Equal(1, allVisited);
			Assert.True(WaypointManager.Instance.VisitedAll);
			Assert.False(second.waypointVisualInstance.Enabled);

			// With 30 seconds used, the finish is expected to score three stars. The zone is then
			// entered again after the call with true, and the next frame starts the end animation.
			Game.ElapsedTime = 30f;
			Enter(zone, true);
			Enter(zone);
			PlayerLoop.Frame();
			Assert.Equal(GameState.EndGameAnimation, Game.GameState);
			// The end animation takes input over through remote values and holds the brakes fully
			// on.
			Assert.True(PlayerInput.Instance.UseRemote);
			Assert.Equal(1f, PlayerInput.Instance.Brakes);
			Assert.True(Game.EndGameAnimation.IsPlaying);
			PlayerLoop.Seconds(0.5f);
			// Half a second into the animation, time runs at 0.2.
			Assert.Equal(0.2f, Time.timeScale, 3);

			// After 1.2 more seconds, the game-finished event has fired and the end screen shows.
			// Input is handed back from remote values.
			PlayerLoop.Seconds(1.2f);
			Assert.True(finished);
			Assert.Equal(GameState.EndGameScreen, Game.GameState);
			Assert.Equal(GameResult.Finished, Game.GameResult);
			Assert.False(PlayerInput.Instance.UseRemote);
			Assert.Equal(3, Game.CurrentScoreData.StarCount);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>The HUD counter, the precision bar and a checkpoint (3 s countdown) 30 m ahead of the car.</summary>
		Checkpoint CheckpointLevel(out CheckPointCounter counter, out ParkingIndicator indicator)
		{
			GameObject counterFont = new GameObject("CounterFont", typeof(exSpriteFont));
			counter = Add<CheckPointCounter>("CheckPointCounter", c => counterFont.transform.parent = c.transform);
			GameObject bar = new GameObject("PrecisionBar", typeof(SpriteRenderer));
			GameObject marker = new GameObject("Required");
			indicator = Add<ParkingIndicator>("ParkingIndicator", p =>
			{
				p.precisionBar = bar.GetComponent<SpriteRenderer>();
				p.requiredPrecisionIndicator = marker.transform;
				p.colorStart = Color.red;
				p.colorFinish = Color.green;
			});
			GameObject timer = new GameObject("Timer");
			new GameObject("Text", typeof(exSpriteFont)).transform.parent = timer.transform;
			timer.SetActive(false);
			// The checkpoint's visual placement gets a stretchable area and a down arrow, which
			// the tests later check once the checkpoint is visited. Its three-second countdown is
			// shown through the inactive timer object.
			return Element<Checkpoint>("Checkpoint", new Vector3(0f, 0f, 30f), new Vector3(4f, 2f, 6f), c =>
			{
				VehicleVisualPlacementLift placement = c.gameObject.AddComponent<VehicleVisualPlacementLift>();
				placement.stretchableArea = new GameObject("Area", typeof(WaypointVisual), typeof(MeshRenderer)).GetComponent<WaypointVisual>();
				placement.arrowDown = new GameObject("ArrowDown");
				c.timerObj = timer;
				c.checkpointTime = 3f;
				c.index = 0;
			});
		}

		[Fact]
		public void CheckpointCountsDownWhileTheCarStandsPreciselyInItsPlace()
		{
			Scene();
			Checkpoint checkpoint = CheckpointLevel(out CheckPointCounter counter, out ParkingIndicator indicator);
			List<string> shown = new List<string>();
			Play(60f, Vector3.zero);

			// The car stands 2 m short of the checkpoint's centre at z 30, which the test expects
			// to read as 0.9 precision. The counter starts at "3" in the start colour, red.
			Car.transform.position = new Vector3(0f, 0f, 28f);
			Enter(checkpoint);
			PlayerLoop.Frames(2);
			Assert.True(checkpoint.IsInFinishZone);
			Assert.Equal(0.9f, checkpoint.ParkingPrecision, 3);
			Assert.Equal("3", counter.GetText());
			Assert.Equal(Color.red, counter.font.topColor);
			Assert.Equal(LayerMask.NameToLayer("GUI"), indicator.gameObject.layer);

			// At 2 m/s the countdown stops: the counter text empties and its font is hidden.
			// Stopping the car lets the countdown resume.
			Car.Rigidbody.velocity = new Vector3(0f, 0f, 2f);
			PlayerLoop.Frames(3);
			Assert.Equal(string.Empty, counter.GetText());
			Assert.False(counter.GetFontActive());
			Car.Rigidbody.velocity = Vector3.zero;
			PlayerLoop.Frames(3);
			// Frames are played for at most 240 steps, and only changes of the counter text are
			// recorded. The countdown must therefore show 3, 2, 1 and GO! in that order before the
			// checkpoint counts as visited.
			for (int i = 0; i < 240 && !checkpoint.IsVisited; i++)
			{
				PlayerLoop.Frame();
				if (shown.Count == 0 || shown[shown.Count - 1] != counter.GetText()) shown.Add(counter.GetText());
			}

			Assert.Equal(new[] { "3", "2", "1", "GO!" }, shown);
			Assert.True(checkpoint.IsVisited);
			Assert.True(WaypointManager.Instance.VisitedAll);
			Assert.True(checkpoint.GetComponent<VehicleVisualPlacementLift>().arrowDown.activeSelf);
			// Once the checkpoint is visited, the precision indicator moves to the GUIInvisible
			// layer. Its counter font is hidden 2.1 s later.
			Assert.Equal(LayerMask.NameToLayer("GUIInvisible"), indicator.gameObject.layer);
			PlayerLoop.Seconds(2.1f);
			Assert.False(counter.GetFontActive());
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// Cases: 0.5 m off and stopped finishes; 3 m off does not; 0.5 m off but moving at 2 m/s
		/// does not.
		/// </summary>
		[Theory]
		[InlineData(0.5f, 0f, true)]
		[InlineData(3f, 0f, false)]
		[InlineData(0.5f, 2f, false)]
		public void PreciseParkingFinishesWhenTheCarStopsCloseEnoughInItsPlace(float offset, float speed, bool finishes)
		{
			Scene();
			PreciseParkingFinish finish = null;
			// The finish element is created by the callback handed to Play, not before Play is
			// called.
			Play(60f, Vector3.zero, () => finish = Element<PreciseParkingFinish>("Finish", new Vector3(0f, 0f, 30f), new Vector3(6f, 2f, 10f),
				f => f.gameObject.AddComponent<VehicleVisualPlacementLift>()));

			Car.transform.position = new Vector3(0f, 0f, 30f + offset);
			Car.Rigidbody.velocity = new Vector3(0f, 0f, speed);
			// The collider tagged TruckPlacement is handed to the car as a trigger entry, in the
			// way physics would report one.
			Collider place = GameObject.FindWithTag("TruckPlacement").GetComponent<Collider>();
			Car.gameObject.SendMessage("OnTriggerEnter", place);
			PlayerLoop.Frames(5);

			Assert.True(finish.IsInFinishZone);
			Assert.Equal(0.61f, finish.RequiredPrecision, 3);
			Assert.Equal(finishes ? GameState.EndGameAnimation : GameState.Playing, Game.GameState);
			// A finish also freezes the car, whose rigidbody becomes kinematic.
			Assert.Equal(finishes, Car.Rigidbody.isKinematic);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void LeavingTheCityWarnsThenTheEndAreaFailsTheLevelOnce()
		{
			Scene();
			EndGameWarningTrigger warning = Element<EndGameWarningTrigger>("Warning", new Vector3(0f, 0f, 80f), new Vector3(20f, 5f, 5f));
			EndGameTrigger endArea = Element<EndGameTrigger>("EndArea", new Vector3(0f, 0f, 90f), new Vector3(20f, 5f, 5f));
			EndGameTrigger otherEnd = Element<EndGameTrigger>("OtherEnd", new Vector3(0f, 0f, -90f), new Vector3(20f, 5f, 5f));
			int animations = 0;
			Game.EndGameAnimationStarted += () => animations++;
			Play(60f, Vector3.zero);

			// Entering the warning area, the call with true and a second entry together leave just
			// one warning message, and the game keeps playing.
			Enter(warning);
			Enter(warning, true);
			Enter(warning);
			PlayerLoop.Frame();
			Assert.Equal(new[] { MiscTexts.levelEndZoneWarning }, Messages());
			Assert.Equal(GameState.Playing, Game.GameState);

			// Entering two end areas in a row starts the end animation only once and fails the
			// level.
			Enter(endArea);
			Enter(otherEnd);
			PlayerLoop.Frame();
			Assert.Equal(GameState.EndGameAnimation, Game.GameState);
			Assert.Equal(GameResult.Failed, Game.GameResult);
			Assert.Equal(1, animations);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(GameResult.Failed)]
		[InlineData(GameResult.Finished)]
		public void FinishButtonEndsTheGameWithItsResult(GameResult result)
		{
			Scene();
			ButtonWith<FinishGameCommand>("GiveUp", new Vector3(2f, 2f, 0f), c => c.gameResult = result);
			Play(60f, Vector3.zero);
			Game.ElapsedTime = 20f;

			Tap(new Vector3(2f, 2f, 0f));

			Assert.Equal(GameState.EndGameAnimation, Game.GameState);
			Assert.Equal(result, Game.GameResult);
			// With 20 seconds used, a Finished result is expected to give three stars and a Failed
			// result none.
			Assert.Equal(result == GameResult.Finished ? 3 : 0, Game.Score.StarCount);
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
