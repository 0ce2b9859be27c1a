/*
 * Records when a crane animation is triggered to open or close, keyed by game time, and rebuilds
 * the animator pose for any earlier time during playback. Changes are stored only as events from
 * AnimationStart and AnimationBack, so the per-frame RecordFrame and StartRewind hooks do nothing.
 * If no GameManager instance exists yet at Awake, registration with GameStateRecorder waits for
 * its InstanceInit event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame;

namespace GameStateRecording
{
	public class AnimationStateRecorder : MonoBehaviour, IObjectStateRecorder
	{
		private string startState = "Start";
		private string open = "Otwieranie";
		private string close = "Zamykanie";
		private Animator craneAnim;
		private int onEntry = Animator.StringToHash("OnEntry");
		private int onExit = Animator.StringToHash("OnExit");
		/// <summary>
		/// Count of overlapping entries; only the moves from 0 to 1 and from 1 to 0 fire triggers,
		/// so two entrants open the crane once.
		/// </summary>
		private int inZone;
		/// <summary>
		/// Duration in seconds used for both the open and the close clip; it stays 1 until
		/// InitObject reads the first clip of the controller.
		/// </summary>
		private float clipLength = 1;
		private AnimationState animationState;
		public IObjectState ObjectState => animationState;
		public float BufferLengthSeconds { get; set; }
		private void Awake()
		{
			if (ParkingGame.Gameplay.GameManager.Instance == null)
			{
				ParkingGame.Gameplay.GameManager.InstanceInit += Init;
			}
			else
			{
				Init();
			}
		}

		private void Init()
		{
			
			if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
			{
				GameStateRecorder.Instance.RegisterRecorder(this);
			}
		}

		private void OnDestroy()
		{
			if (GameStateRecorder.Instance != null)
			{
				GameStateRecorder.Instance.DeregisterRecorder(this);
			}
			ParkingGame.Gameplay.GameManager.InstanceInit -= Init;
		}

		public void Reset()
		{
			
			if (craneAnim != null)
			{
				// Restarts the start state at normalized time 0 on all layers.
				craneAnim.Play(startState, -1, 0);
			}
			animationState.list.RemoveToTime(0);
			inZone = 0;
			
		}

		public void InitObject(float bufferLengthSeconds)
		{
			animationState = new AnimationState();
			craneAnim = new Animator();
			inZone = 0;
			
			if (this != null)
			{
				craneAnim = this.GetComponent<Animator>();
			}
			
			clipLength = craneAnim.runtimeAnimatorController.animationClips[0].length;
			
			
		}

		public void StartRewind(float time)
		{
		}


		/// <summary>
		/// Waits two frames, then discards the changes after the rewind time.
		/// </summary>
		IEnumerator UsunPoCzasie(float time)
		{
			yield return 1;
			yield return 1;
			animationState.list.RemoveToTime(time);
		}

		public void StopRewind(float time)
		{
			StartCoroutine(UsunPoCzasie(time));
		}

		public void AnimationStart()
		{
			if (inZone == 0)
			{
				if (craneAnim == null)
				{
					craneAnim = this.GetComponent<Animator>();
				}
				craneAnim.SetTrigger(onEntry);
				MyRecordFrame(true);
			}

			inZone = inZone + 1;
		}

		public void AnimationBack()
		{
			inZone = inZone - 1;
			// Clamped so that an extra exit, such as two exits after one entry, cannot leave the
			// counter negative and swallow the next entry trigger.
			if (inZone < 0)
			{
				inZone = 0;
			}

			if (inZone == 0)
			{
				MyRecordFrame(false);
				craneAnim.SetTrigger(onExit);
			}
		}

		private void MyRecordFrame(bool isStart)
		{
			if (animationState == null)
			{
				return;
			}
			AnimState state = new AnimState();

			state.animStat = isStart;
			state.time = ParkingGame.Gameplay.GameManager.Instance.ElapsedTime;
			animationState.list.AddChange(ParkingGame.Gameplay.GameManager.Instance.ElapsedTime, state);
		}

		public void RecordFrame(float time)
		{
		}

		public void SetFrame(float time)
		{
			AnimState chainStart = new AnimState();

			AnimState latestTrigger = new AnimState();

			// chainStart is moved back to the first trigger of its run, while latestTrigger keeps
			// the entry for time itself.
			chainStart = animationState.list.GetValue(time);
			latestTrigger = animationState.list.GetValue(time);
			chainStart = CalculateDifferences(chainStart);
			bool isOpening = chainStart.animStat;
			// Each pass lets one clip finish and starts the opposite one. Example with clipLength
			// 1, open at 5.0, close at 5.4 and time 6.5: the chain starts at the open at 5.0, one
			// pass moves it to 6.0 as closing, and 7.0 < 6.5 fails, so close plays at (6.5-6.0)/1
			// = 0.5.
			for (;
				chainStart.time + clipLength < time && chainStart.time < latestTrigger.time + clipLength &&
				chainStart.time != 0 && !(chainStart.time >= latestTrigger.time && isOpening == latestTrigger.animStat);
				isOpening = !isOpening)
			{
				chainStart.time += clipLength;
			}

			// Past the end of the clip, or with no trigger at all (time 0), the pose is the final
			// frame of open or close.
			if ((time - chainStart.time) / clipLength > 1 || chainStart.time == 0)
			{
				if (isOpening == true && chainStart.time != 0)
				{
					craneAnim.Play(open, -1, 1);
				}
				else
				{
					craneAnim.Play(close, -1, 1);
				}
			}
			else
			{
				if (isOpening == true)
				{
					if (chainStart.time <= time)
					{
						craneAnim.Play(open, -1, (time - chainStart.time) / clipLength);
					}
				}
				else
				{
					if (chainStart.time <= time)
					{
						craneAnim.Play(close, -1, (time - chainStart.time) / clipLength);
					}
				}
			}
		}

		/// <summary>
		/// Steps back recursively while a trigger comes within clipLength of the previous one,
		/// returning the first trigger of that run. Time 0 yields a default state.
		/// </summary>
		private AnimState CalculateDifferences(AnimState trigger)
		{
			if (trigger.time == 0)
			{
				return new AnimState();
			}
			else
			{
				AnimState previousTrigger = new AnimState();

				// Queried 0.0001 s earlier to get the entry before this trigger rather than the
				// trigger itself.
				previousTrigger = animationState.list.GetValue(trigger.time - 0.0001f);

				if (trigger.time - previousTrigger.time > clipLength)
				{
					return trigger;
				}
				else
				{
					trigger = CalculateDifferences(previousTrigger);
					return trigger;
				}
			}
		}
	}
}
