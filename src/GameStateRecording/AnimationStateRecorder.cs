using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame;

namespace GameStateRecording
{
	/// <summary>
	/// Plays a gate's open and close animations. It records only when they are triggered and
	/// rebuilds the animator pose from that history during rewind.
	/// </summary>
	public class AnimationStateRecorder : MonoBehaviour, IObjectStateRecorder
	{
		private string startState = "Start";
		private string open = "Otwieranie";
		private string close = "Zamykanie";
		private Animator craneAnim;
		private int onEntry = Animator.StringToHash("OnEntry");
		private int onExit = Animator.StringToHash("OnExit");
		private int inZone;
		private float animLenght = 1;
		private AnimationState animationStart;
		public IObjectState ObjectState => animationStart;
		public float BufferLengthSeconds { get; set; }
		private void Awake()
		{
			if (ParkingGame.Gameplay.GameManager.Instance == null)
			{
				// When GameManager is not up yet, registration waits for its init event, because
				// recording reads its elapsed time.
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
				craneAnim.Play(startState, -1, 0);
			}
			// Removing up to time 0 clears recorded triggers from the start of the run.
			animationStart.list.RemoveToTime(0);
			inZone = 0;
			
		}

		public void InitObject(float bufferLengthSeconds)
		{
			animationStart = new AnimationState();
			craneAnim = new Animator();
			inZone = 0;
			
			if (this != null)
			{
				craneAnim = this.GetComponent<Animator>();
			}
			
			RuntimeAnimatorController ac = craneAnim.runtimeAnimatorController;    
			animLenght = ac.animationClips[0].length;
			
			
		}

		public void StartRewind(float time)
		{
		}


		IEnumerator UsunPoCzasie(float time)
		{
			// Waits two frames before trimming history after rewind stops.
			yield return 1;
			yield return 1;
			animationStart.list.RemoveToTime(time);
		}

		public void StopRewind(float time)
		{
			StartCoroutine(UsunPoCzasie(time));
		}

		public void AnimationStart()
		{
			// inZone counts overlapping entries; only the first entry opens and only the last exit
			// closes, so nested triggers give one open/close pair.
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
			// Extra exits are clamped to zero so a later entry still opens.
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
			if (animationStart == null)
			{
				return;
			}
			AnimState _actualState = new AnimState();

			_actualState.animStat = isStart;
			_actualState.time = ParkingGame.Gameplay.GameManager.Instance.ElapsedTime;
			animationStart.list.AddChange(ParkingGame.Gameplay.GameManager.Instance.ElapsedTime, _actualState);
		}

		public void RecordFrame(float time)
		{
		}

		public void SetFrame(float time)
		{
			AnimState animationTime = new AnimState();

			AnimState animStart = new AnimState();

			animationTime = animationStart.list.GetValue(time);
			animStart = animationStart.list.GetValue(time);
			animationTime = CalculateDifferences(animationTime);
			bool kopia = animationTime.animStat;
			// Steps forward one clip length per alternating open/close while earlier transitions
			// were still playing back to back, flipping direction each step.
			for (;
				animationTime.time + animLenght < time && animationTime.time < animStart.time + animLenght &&
				animationTime.time != 0 && !(animationTime.time >= animStart.time && kopia == animStart.animStat);
				kopia = !kopia)
			{
				animationTime.time += animLenght;
			}

			// Once more than a clip length has passed, the clip is shown at its end. A time of 0
			// means no trigger has been recorded and shows the gate closed.
			if ((time - animationTime.time) / animLenght > 1 || animationTime.time == 0)
			{
				if (kopia == true && animationTime.time != 0)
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
				if (kopia == true)
				{
					if (animationTime.time <= time)
					{
						// Normalised progress into the clip. For example, 0.5 s after a trigger
						// with a 1 s clip plays it at 0.5.
						craneAnim.Play(open, -1, (time - animationTime.time) / animLenght);
					}
				}
				else
				{
					if (animationTime.time <= time)
					{
						craneAnim.Play(close, -1, (time - animationTime.time) / animLenght);
					}
				}
			}
		}

		/// <summary>
		/// Walks back through triggers that came less than a clip length apart, to find the start
		/// of a chain of overlapping animations.
		/// </summary>
		private AnimState CalculateDifferences(AnimState a)
		{
			if (a.time == 0)
			{
				return new AnimState();
			}
			else
			{
				AnimState b = new AnimState();

				// Looks up just before this trigger to get the previous one.
				b = animationStart.list.GetValue(a.time - 0.0001f);

				if (a.time - b.time > animLenght)
				{
					return a;
				}
				else
				{
					a = CalculateDifferences(b);
					return a;
				}
			}
		}
	}
}
