/*
 * Drives in-game scoring and finish components through a simulated player loop and checks what
 * they show and record. Each test builds its scene with the FinishTest helpers (Scene, Add,
 * Element, Play), then moves the car or objects around it and advances time with PlayerLoop before
 * asserting. The drift test banks drift points and then loses a second drift to a crash. The
 * follow test moves a leading car through three distance zones until the level fails. The trigger
 * test passes the car through two triggers and checks that a restart undoes a waypoint's colour
 * change.
 */
using System.Collections.Generic;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using UnityEngine;
using Xunit;

namespace Game.Tests.Finish
{
	public class PointsTests : FinishTest
	{
		/// <summary>
		/// Creates a bare GameObject carrying an exSpriteFont and returns that component, so the
		/// test can read its text as a label.
		/// </summary>
		static exSpriteFont Font(string name)
		{
			return new GameObject(name, typeof(exSpriteFont)).GetComponent<exSpriteFont>();
		}

		[Fact]
		public void DriftPointsAreBankedWhenTheDriftEndsAndVoidedByACrash()
		{
			// EndGameAtCrash is turned off so the crash later in the test leaves the level
			// running, and only the drift in progress should be lost.
			GameConfig config = GameConfigDataManager.Instance.Config;
			config.ScoringMode = ScoringMode.Drift;
			config.EndGameAtCrash = false;
			Scene();
			GuiTranslateObject popup = Add<GuiTranslateObject>("DriftPopup");
			exSpriteFont total = Font("Total");
			exSpriteFont current = Font("Current");
			PointsManager points = Add<PointsManager>("Points", p =>
			{
				p.debugTitles = new GameObject("Debug");
				p.totalPointValueTxt = total;
				p.currentPointValueTxt = current;
				p.currentMultiplierTxt = Font("Multiplier");
				p.txtObject = popup;
				p.scoreMultiplier = 0.1f;
				// Start thresholds are speed 5, slip angle 10 and slip ratio 0.1; end thresholds
				// are speed 2 and angle 5. The values driven below are chosen against these: speed
				// 10 with angle 20 and ratio 0.5 is above every start threshold, and speed 1 is
				// under the end speed.
				p.startVelocity = 5f;
				p.endVelocity = 2f;
				p.startAngle = 10f;
				p.endAngle = 5f;
				p.endAngleDurationTime = 1f;
				p.startSlipRatio = 0.1f;
				p.addMultiplierTimeInterval = 10f;
				p.velocityFactor = 1f;
			});
			Play(60f, Vector3.zero);
			// Two powered wheels are attached after Play, so the OnLevelLoaded step that follows
			// runs with them in place.
			Wheel[] wheels = { Car.gameObject.AddComponent<Wheel>(), Car.gameObject.AddComponent<Wheel>() };
			foreach (Wheel wheel in wheels) wheel.isPowered = true;
			Step("OnLevelLoaded");

			foreach (Wheel wheel in wheels)
			{
				wheel.slipAngle = 20f;
				wheel.slipRatio = 0.5f;
			}
			Car.Rigidbody.velocity = new Vector3(0f, 0f, 10f);
			// After half a second of drifting the points are only in the current value, so the
			// total must still be 0 while the popup shows.
			PlayerLoop.Seconds(0.5f);
			Assert.True(popup.IsShown);
			Assert.Equal(0, points.GetTotalPoints());
			// The drifted amount is read back from the label instead of being fixed, and only a 22
			// to 26 window is required of it; later checks compare against this reading.
			int drifted = int.Parse(current.text);
			Assert.InRange(drifted, 22, 26);

			// Dropping the speed to 1, under the end speed of 2, ends the drift; three frames
			// later the total holds the drifted points, with one point of leeway, and the total
			// label shows the same number.
			Car.Rigidbody.velocity = new Vector3(0f, 0f, 1f);
			PlayerLoop.Frames(3);
			Assert.InRange(points.GetTotalPoints(), drifted, drifted + 1);
			Assert.Equal(points.GetTotalPoints().ToString(), total.text);
			int banked = points.GetTotalPoints();

			// A second drift runs 0.3 s and is then cut by a collision message sent straight to
			// the car, built from the wall's collider and a backward vector.
			Car.Rigidbody.velocity = new Vector3(0f, 0f, 10f);
			PlayerLoop.Seconds(0.3f);
			GameObject wall = new GameObject("Wall", typeof(BoxCollider));
			Car.gameObject.SendMessage("OnCollisionEnter", new Collision(wall.GetComponent<Collider>(), Vector3.back * 5f));
			Car.Rigidbody.velocity = Vector3.zero;
			// After 2.5 s standing still the total must still equal the first bank: the
			// interrupted drift adds nothing, and the popup is gone.
			PlayerLoop.Seconds(2.5f);
			Assert.Equal(banked, points.GetTotalPoints());
			Assert.False(popup.IsShown);

			// Ending the level must produce a DriftLevelScore whose final score is the banked
			// total, worth one star here.
			Game.PlayEndGameAnimation();
			Assert.IsType<DriftLevelScore>(Game.Score);
			Assert.Equal(banked, Game.Score.finalScore);
			Assert.Equal(1, Game.Score.StarCount);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void FollowIndicatorReportsTheDistanceZoneToTheLeadingCar()
		{
			Scene();
			BarProgress bar = Add<BarProgress>("Bar");
			// Builds a RoundProgress whose animation has one entry per enum value, with entry i
			// holding type i, so lookups by (int)AnimationType land on their own slot; only the
			// Scale entry is used, shrinking local scale to zero.
			RoundProgress Round(string name) => Add<RoundProgress>(name, r =>
			{
				GameObjectAnimation ring = r.gameObject.AddComponent<GameObjectAnimation>();
				ring.sprites = new exSprite[0];
				ring.spriteFonts = new exSpriteFont[0];
				ring.animationData = new AnimationData[7];
				for (int i = 0; i < ring.animationData.Length; i++) ring.animationData[i] = new AnimationData { animationType = (AnimationData.AnimationType)i };
				ring.animationData[(int)AnimationData.AnimationType.Scale] = new AnimationData
				{
					animationType = AnimationData.AnimationType.Scale,
					isUsed = true,
					scaleFromType = AnimationData.ScaleType.LocalScale,
					scaleToType = AnimationData.ScaleType.LocalScale,
					scaleTo = Vector3.zero
				};
				r.gameObjectAnimation = ring;
			});
			RoundProgress visibility = Round("Visibility");
			RoundProgress distance = Round("Distance");
			FollowIndicator indicator = Add<FollowIndicator>("FollowIndicator", f =>
			{
				f.barProgress = bar;
				f.roundProgressVisibility = visibility;
				f.roundProgressDistance = distance;
			});
			Transform leader = new GameObject("Leader").transform;
			// The leader starts at z 20, at which gap the indicator's progress is expected to read
			// 0.571.
			leader.position = new Vector3(0f, 0f, 20f);
			List<FollowIndicator.DistanceBracket> zones = new List<FollowIndicator.DistanceBracket>();
			// Every zone change the indicator raises is recorded in order, so the assertion below
			// also proves that no extra events fire.
			indicator.WarningDistanceChanged += z => zones.Add(z);
			// The follow finish element is created through Play's callback, with a 3 s distance
			// warning time.
			Play(60f, Vector3.zero, () => Element<FollowVehicleFinish>("Follow", Vector3.zero, Vector3.one, f =>
			{
				f.leadingVehicle = leader;
				f.distanceWarningTime = 3f;
			}));
			Assert.Equal(0.571f, indicator.Progress, 3);

			// One frame at z 38 and one at z 6 move the leader through the far and close zones;
			// together with the initial JustRight this gives exactly three recorded changes.
			leader.position = new Vector3(0f, 0f, 38f);
			PlayerLoop.Frame();
			leader.position = new Vector3(0f, 0f, 6f);
			PlayerLoop.Frame();
			Assert.Equal(new[] { FollowIndicator.DistanceBracket.JustRight, FollowIndicator.DistanceBracket.TooFar, FollowIndicator.DistanceBracket.TooClose }, zones);
			Assert.Equal(FollowIndicator.DistanceBracket.TooClose, indicator.distance);
			Assert.True(distance.gameObject.activeSelf);

			// Staying too close for 2.9 s keeps the level playing; 0.2 s more passes the 3 s
			// warning time, and the level ends as failed.
			PlayerLoop.Seconds(2.9f);
			Assert.Equal(GameState.Playing, Game.GameState);
			PlayerLoop.Seconds(0.2f);
			Assert.Equal(GameState.EndGameAnimation, Game.GameState);
			Assert.Equal(GameResult.Failed, Game.GameResult);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// Records, by name, the messages sent to the trigger's animation object; its methods have
		/// no callers in code and are reached as Unity messages.
		/// </summary>
		class Gate : MonoBehaviour
		{
			public readonly List<string> Heard = new List<string>();

			void AnimationStart() { Heard.Add("start"); }

			void AnimationBack() { Heard.Add("back"); }
		}

		[Fact]
		public void TriggersPassTheCarOnAndAVisitedWaypointChangesColourUntilRestart()
		{
			Scene();
			Gate gate = Add<Gate>("Gate");
			// The universal trigger sits at z 10 and the sensor at z 20, both 4 units wide, and
			// the car enters and leaves each of them.
			UniversalTrigger universal = Element<UniversalTrigger>("GateTrigger", new Vector3(0f, 0f, 10f), Vector3.one * 4f, u => u.AnimObject = gate.gameObject);
			TriggerObject trigger = Element<TriggerObject>("Sensor", new Vector3(0f, 0f, 20f), Vector3.one * 4f);
			List<string> sensed = new List<string>();
			trigger.TriggerEnter += c => sensed.Add("in " + c.name);
			trigger.TriggerExit += c => sensed.Add("out " + c.name);
			// The cast selects the Shader constructor; the materials are only compared by
			// identity.
			Material plain = new Material((Shader)null) { name = "Plain" };
			Material visited = new Material((Shader)null) { name = "Visited" };
			WaypointColorChange colour = Add<WaypointColorChange>("WaypointColour", w =>
			{
				w.meshRen1 = new GameObject("Ring", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
				w.meshRen2 = new GameObject("Column", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
				w.meshRen1.sharedMaterial = plain;
				w.meshRen2.sharedMaterial = plain;
				w.materialWanted = visited;
			});
			Play(60f, Vector3.zero);

			// Each trigger is entered and then, with the second argument true, left: the gate must
			// hear start then back, and the sensor must report in then out for the object named
			// Car.
			Enter(universal);
			Enter(universal, true);
			Enter(trigger);
			Enter(trigger, true);
			colour.ChangeMaterial();
			Assert.Same(visited, colour.meshRen2.sharedMaterial);
			// Only meshRen2 is checked after ChangeMaterial; after RestartLevel both renderers
			// must be back on the plain material.
			Game.RestartLevel();

			Assert.Equal(new[] { "start", "back" }, gate.Heard);
			Assert.Equal(new[] { "in Car", "out Car" }, sensed);
			Assert.Same(plain, colour.meshRen1.sharedMaterial);
			Assert.Same(plain, colour.meshRen2.sharedMaterial);
		}
	}
}
