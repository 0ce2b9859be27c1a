/*
 * Checks that the game state recorder restores recorded objects, the car's gear, comfort points
 * and an animated gate at chosen times in a rewind. It also checks that play resumed after a
 * rewind records the new course. When the vehicle loads, LevelObject builds one kind of recorded
 * object. It returns a function that renders the object's observable state as a string and passes
 * out an action that changes that state. The tests compare these strings before and after the
 * change and at rewound times.
 */
using System;
using GameStateRecording;
using ParkingGame.Levels;
using ParkingGame.Scoring;
using ParkingGame.Traffic_v2;
using ParkingGame.Waypoints;
using PortCustoms;
using UnityEngine;
using Xunit;

namespace Game.Tests.Rewind
{
	public class RecorderTests : RewindTest
	{
		/// <summary>
		/// A level object with its recorder, placed as the level loads: what changes it during play and
		/// how its state reads.
		/// </summary>
		Func<string> LevelObject(string kind, out Action change)
		{
			// The car's collider is looked up when change runs and passed as the collider entering
			// trigger-based objects.
			Collider car() => Game.Vehicle.GetComponentInChildren<Collider>();
			switch (kind)
			{
				case "rigidbody":
				{
					// The barrier is a child of a parent at x = 5 and is read in local
					// coordinates, relative to that parent.
					GameObject holder = new GameObject("Barriers");
					holder.transform.position = new Vector3(5f, 0f, 0f);
					Rigidbody body = Add<Rigidbody>("Barrier", b => b.transform.SetParent(holder.transform, false));
					body.gameObject.AddComponent<RigidbodyStateRecorder>();
					change = () =>
					{
						body.transform.localPosition = new Vector3(0f, 0f, 3f);
						body.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
						body.velocity = new Vector3(0f, 0f, 1f);
					};
					// Position, rotation and velocity all have to come back for a rewound string
					// to match.
					return () => body.transform.localPosition + " " + body.transform.localEulerAngles + " " + body.velocity;
				}
				case "audio source":
				{
					AudioSource audio = Add<AudioSource>("Engine", a => a.gameObject.AddComponent<AudioSourceStateRecorder>());
					change = () =>
					{
						audio.volume = 0.25f;
						audio.pitch = 1.5f;
					};
					return () => audio.volume + " " + audio.pitch;
				}
				case "point of interest":
				{
					PointOfInterest point = Add<PointOfInterest>("Point", p =>
					{
						p.gameObject.AddComponent<BoxCollider>().isTrigger = true;
						p.visualGameObject = new GameObject("Visual", typeof(MeshRenderer));
						p.visualRenderer = p.visualGameObject.GetComponent<MeshRenderer>();
						p.gameObject.AddComponent<PointOfInterestRecorder>();
					});
					// Entering the trigger is expected to flip IsVisited, which is all this kind's
					// string shows.
					change = () => point.SendMessage("OnTriggerEnter", car());
					return () => point.IsVisited.ToString();
				}
				case "waypoint":
				{
					Resources.Register("Prefabs/Particles/waypoint", Asset("waypoint", null, typeof(WaypointVisual), typeof(MeshRenderer)));
					Add<WaypointManager>("WaypointManager");
					Waypoint waypoint = Add<Waypoint>("Waypoint", w =>
					{
						w.gameObject.AddComponent<BoxCollider>().isTrigger = true;
						w.gameObject.AddComponent<WaypointStateRecorder>();
					});
					change = () => waypoint.SendMessage("OnTriggerEnter", car());
					// The string joins the waypoint's own flag with the manager's VisitedAll, so a
					// rewind must restore both.
					return () => waypoint.IsVisited + " " + WaypointManager.Instance.VisitedAll;
				}
				case "checkpoint":
				{
					Add<WaypointManager>("WaypointManager");
					GameObject font = new GameObject("CounterFont", typeof(exSpriteFont));
					Add<CheckPointCounter>("CheckPointCounter", c => font.transform.parent = c.transform);
					GameObject timer = new GameObject("Timer");
					new GameObject("Text", typeof(exSpriteFont)).transform.parent = timer.transform;
					timer.SetActive(false);
					Checkpoint checkpoint = Add<Checkpoint>("Checkpoint", c =>
					{
						// The checkpoint sits at the car's position with a 4 by 2 by 6 trigger
						// box, so the car is already inside it.
						c.transform.position = Game.Vehicle.transform.position;
						BoxCollider box = c.gameObject.AddComponent<BoxCollider>();
						box.size = new Vector3(4f, 2f, 6f);
						box.isTrigger = true;
						c.gameObject.AddComponent<VehicleVisualPlacementLift>();
						c.timerObj = timer;
						c.checkpointTime = 0.5f;
						c.gameObject.AddComponent<CheckpointStateRecorder>();
					});
					change = () => checkpoint.SendMessage("OnTriggerEnter", car());
					// Both IsVisited and the component's enabled flag are read, so the rewind must
					// restore each.
					return () => checkpoint.IsVisited + " " + checkpoint.enabled;
				}
				case "car gear":
				{
					// No recorder is added for this kind: the gear lives on the car's own
					// drivetrain, covered by the car's recorder.
					change = () => Game.Vehicle.GetComponent<Drivetrain>().Shift(3);
					return () => Game.Vehicle.GetComponent<Drivetrain>().gear.ToString();
				}
				case "traffic group trigger":
				{
					TrafficGroupTrigger trigger = Add<TrafficGroupTrigger>("Trigger", t => t.gameObject.AddComponent<TrafficGroupTriggerStateRecorder>());
					change = () => trigger.SendMessage("OnTriggerEnter", car());
					return () => trigger.wasVisited.ToString();
				}
				case "comfort points":
				{
					GameObject label = new GameObject("Label", typeof(MessageLabel));
					label.SetActive(false);
					Add<MessageDisplayManager>("Messages", m => m.label = label.GetComponent<MessageLabel>());
					ComfortPoints comfort = Add<ComfortPoints>("ComfortPoints", c =>
					{
						c.objectsToDisableOnCutScene = new GameObject[0];
						c.gameObject.AddComponent<ComfortStateRecorder>();
					});
					// The seatbelt bonus touches currentPoints and SeatbeltBonusGranted, and the
					// string shows both.
					change = () => comfort.IncreasePoints(ComfortPoints.ComfortPointsType.Seatbelt);
					return () => comfort.currentPoints + " " + comfort.SeatbeltBonusGranted;
				}
				case "forklift and crate":
				{
					GameObject forklift = new GameObject("Forklift", typeof(Drivetrain));
					ForkliftController controller = Add<ForkliftController>("Forks", f =>
					{
						f.transform.SetParent(forklift.transform, false);
						f.gameObject.AddComponent<PortScriptAnimations>().distanceToCover = 1f;
						CrateAnimation crate = f.gameObject.AddComponent<CrateAnimation>();
						crate.animationSpeed = 1f;
						crate.crate = Child(f.gameObject, "Crate", typeof(BoxCollider), typeof(MeshRenderer)).transform;
						f.gameObject.AddComponent<ForkliftControllerStateRecorder>();
						f.gameObject.AddComponent<CrateAnimationStateRecorder>();
					});
					CrateAnimation fade = controller.GetComponent<CrateAnimation>();
					change = () => controller.StartForklift();
					// The crate's alpha is printed with two decimals, so tiny float differences
					// between recorded and restored colours do not change the string.
					return () => controller.isLifted + " " + controller.isAnimating + " " + fade.isVisible + " " + fade.currentValue.a.ToString("0.00");
				}
				// The remaining kind, lift: one config with a single sequence from floor 0 to
				// floor 1, and a lift with floors at y 0 and 4.
				default:
				{
					GameObject floor = new GameObject("Floor");
					floor.transform.position = new Vector3(50f, 0f, 0f);
					LiftLevelManager manager = Add<LiftLevelManager>("LiftLevelManager");
					manager.liftConfigs = new[] { new LiftLevelConfig(1) { liftIdentifier = new LiftIdentifier { liftName = "A" } } };
					manager.liftConfigs[0].sequenceOfLift[0] = new LiftLevelSequence { startingFloor = 0, endFloor = 1 };
					InGameLift lift = Add<InGameLift>("Lift", l =>
					{
						l.transform.SetParent(floor.transform, false);
						l.myLiftIdentifier = new LiftIdentifier { liftName = "A" };
						l.floorYPosition = new[] { 0f, 4f };
						l.speed = 0.5f;
						GameObject trigger = Child(l.gameObject, "Trigger", typeof(BoxCollider));
						// The trigger child stays inactive while LiftAnimationTrigger is added, so
						// its collider field is set before it activates.
						trigger.SetActive(false);
						trigger.AddComponent<LiftAnimationTrigger>().myCollider = trigger.GetComponent<BoxCollider>();
						trigger.SetActive(true);
						l.gameObject.AddComponent<InGameLiftStateRecorder>();
					});
					// Setting triggerSequence starts the ride; y is printed with one decimal, and
					// floor, sequence number and triggered flag must all be restored.
					change = () => lift.triggerSequence = true;
					return () => lift.transform.localPosition.y.ToString("0.0") + " " + lift.currentFloor + " " + lift.currentSequenceNumber + " " + lift.triggered;
				}
			}
		}

		[Theory]
		[InlineData("rigidbody")]
		[InlineData("audio source")]
		[InlineData("point of interest")]
		[InlineData("waypoint")]
		[InlineData("checkpoint")]
		[InlineData("car gear")]
		[InlineData("traffic group trigger")]
		[InlineData("comfort points")]
		[InlineData("forklift and crate")]
		[InlineData("lift")]
		public void RewindRestoresTheRecordedObjectAtTheChosenTimeAndPlayGoesOnFromIt(string kind)
		{
			Scene();
			Func<string> state = null;
			Action change = null;
			// Objects are built on vehicle load so those placed from the car, such as the
			// checkpoint, can use its position.
			Game.VehicleLoaded += () => state = LevelObject(kind, out change);
			LoadAndStart();
			PlayerLoop.Seconds(1f);
			string before = state();
			// Time of the change; 0.3 s before it the recorder must hold the unchanged state.
			float changedAt = Game.ElapsedTime;
			change();
			PlayerLoop.Seconds(2f);
			string after = state();
			Assert.NotEqual(before, after);

			Recorder.StartRewind();
			// Trace: seeking before the change gives before, seeking to the recording end gives
			// after, and back again gives before. Stopping the rewind there must keep that state
			// for play.
			Recorder.SetTime(changedAt - 0.3f);
			Assert.Equal(before, state());
			Recorder.SetTime(Recorder.recordingEndTime);
			Assert.Equal(after, state());
			Recorder.SetTime(changedAt - 0.3f);
			Recorder.StopRewind(ParkingGame.GameStateRecorder.StopRewindMethod.Regular);
			Assert.Equal(before, state());

			// Play from there records the new course, not the old one.
			PlayerLoop.Seconds(1f);
			string replayed = state();
			// After another second of play, the end of the recording must show the resumed course,
			// not the overwritten one.
			Recorder.StartRewind();
			Recorder.SetTime(Recorder.recordingEndTime);
			Assert.Equal(replayed, state());
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void ComfortPointsRewoundAfterARestartComeFromTheNewAttemptOnly()
		{
			Scene();
			Func<string> state = null;
			Action change = null;
			Game.VehicleLoaded += () =>
			{
				// Only the first vehicle load builds the comfort points, so the same object and
				// state function serve after the restart.
				if (state == null) state = LevelObject("comfort points", out change);
			};
			LoadAndStart();
			PlayerLoop.Seconds(1f);
			change();
			PlayerLoop.Seconds(1f);
			string changed = state();

			// The restart begins a new attempt; at 0.5 s into it, the rewound state must equal the
			// fresh state, not the points earned earlier.
			Game.RestartLevel();
			LoadAndStart();
			string fresh = state();
			Assert.NotEqual(changed, fresh);
			PlayerLoop.Seconds(2.5f);
			Recorder.StartRewind();
			Recorder.SetTime(0.5f);
			Assert.Equal(fresh, state());
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Fact]
		public void AGateIsPosedFromItsOpenAndCloseTriggersWhenRewound()
		{
			Scene();
			Animator gate = Add<Animator>("Gate", a =>
			{
				// One clip of length 1, so a normalized time of 1.00 marks a finished opening or
				// closing.
				a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { length = 1f } } };
				a.gameObject.AddComponent<AnimationStateRecorder>();
			});
			UniversalTrigger zone = Add<UniversalTrigger>("GateZone", z => z.AnimObject = gate.gameObject);
			LoadAndStart();
			Collider car = Game.Vehicle.GetComponentInChildren<Collider>();
			PlayerLoop.Seconds(2f);
			float opened = Game.ElapsedTime;
			zone.SendMessage("OnTriggerEnter", car);
			// Entering the zone sets the OnEntry trigger on the gate's animator.
			Assert.True(gate.IsTriggerSet("OnEntry"));
			PlayerLoop.Seconds(2f);
			float closed = Game.ElapsedTime;
			zone.SendMessage("OnTriggerExit", car);
			PlayerLoop.Seconds(2f);

			Recorder.StartRewind();
			string Pose(float time)
			{
				Recorder.SetTime(time);
				AnimatorStateInfo state = gate.GetCurrentAnimatorStateInfo(0);
				// The current state's path hash is compared against two named states, labelled
				// opening and closing, followed by normalized time to two decimals.
				return (state.fullPathHash == Animator.StringToHash("Otwieranie") ? "opening " : state.fullPathHash == Animator.StringToHash("Zamykanie") ? "closing " : "? ") + state.normalizedTime.ToString("0.00");
			}
			// Trace with the 1 s clip: half a second before entry the gate rests closed at 1.00.
			// It is at 0.25 of opening 0.25 s after entry and fully open half a second before
			// exit. It is half closed 0.5 s after exit and fully closed 1.5 s after.
			Assert.Equal("closing 1.00", Pose(opened - 0.5f));
			Assert.Equal("opening 0.25", Pose(opened + 0.25f));
			Assert.Equal("opening 1.00", Pose(closed - 0.5f));
			Assert.Equal("closing 0.50", Pose(closed + 0.5f));
			Assert.Equal("closing 1.00", Pose(closed + 1.5f));
		}
	}
}
