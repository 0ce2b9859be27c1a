/*
 * Keeps a rolling recording of registered objects so play can be rewound and resumed. While the
 * game is started and the state is Recording, LateUpdate passes the elapsed time to every
 * IObjectStateRecorder. StartRewind pauses the level, fixes a window of at most
 * bufferLengthSeconds that ends now, and SetTime then scrubs within that window. StopRewind
 * resumes the level and goes back to recording. GameManager events drive this cycle: a level load
 * resets and starts recording, while a restart or finish stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame
{
	public class GameStateRecorder : MonoBehaviour
	{
		public enum RecorderState
		{
			Idle,
			Recording,
			Rewinding,
			ForcingRewind
		}

		public enum StopRewindMethod
		{
			Regular,
			BulletTime
		}

		private List<IObjectStateRecorder> objectStateRecorders = new List<IObjectStateRecorder>();

		/// <summary>
		/// Given to each recorder when it registers, and used as the maximum span of the rewind
		/// window.
		/// </summary>
		private float bufferLengthSeconds = 30f;

		public float bufferLengthSecondsHighPerformance = 30f;

		public float bufferLengthSecondsLowPerformance = 10f;

		/// <summary>
		/// Set to -1 on reset to mean that no window has been fixed yet, which makes StartRewind
		/// compute one.
		/// </summary>
		[HideInInspector]
		public float recordingStartTime;

		[HideInInspector]
		public float recordingEndTime;

		/// <summary>
		/// Only its sign is checked: when it is above 0, reaching an end limit animates the jump
		/// instead of snapping to it.
		/// </summary>
		public float forcedTimeRewind = 0.2f;

		private float forceRewindAnimationDuration = 0.5f;

		private RecorderState recorderState;

		private bool rewindOnDemandActive;

		/// <summary>
		/// A value of -1 means there is no limit. Otherwise StartRewind pulls the window end back
		/// to this time, but only if it falls strictly inside the window.
		/// </summary>
		private float rewindTimeEndLimit;

		private static GameStateRecorder instance;

		public RecorderState State
		{
			get
			{
				return recorderState;
			}
			// The setter raises StateChanged even when the state does not change, unlike
			// RewindOnDemandActive, which raises its event only on a real change.
			private set
			{
				recorderState = value;
				this.OnStateChanged(recorderState);
			}
		}

		public bool RewindOnDemandActive
		{
			get
			{
				return rewindOnDemandActive;
			}
			set
			{
				if (value != rewindOnDemandActive)
				{
					rewindOnDemandActive = value;
					this.OnRewindOnDemandStateChanged(value);
				}
			}
		}

		public bool HasRecording
		{
			get
			{
				return objectStateRecorders.Count > 0;
			}
		}

		public bool RecordingEnabled
		{
			get
			{
				return true;
			}
		}

		public static GameStateRecorder Instance
		{
			get
			{
				if (instance == null)
				{
					// This finds the instance lazily when none has been stored, and returns null
					// if the scene has none.
					instance = UnityEngine.Object.FindObjectOfType(typeof(GameStateRecorder)) as GameStateRecorder;
					if (instance != null)
					{
						instance.InitParameters();
					}
				}
				return instance;
			}
		}

		public event Action<RecorderState> StateChanged;

		public event Action<bool> RewindOnDemandStateChanged;

		public event Action<float> TimeSet;

		/// <summary>
		/// The first instance fills the static slot, and every instance subscribes to GameManager
		/// events. The component starts disabled so that LateUpdate stays idle until a recorder
		/// registers.
		/// </summary>
		private void Awake()
		{
			if (instance == null)
			{
				InitParameters();
				instance = this;
			}
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
			ParkingGame.Gameplay.GameManager.Instance.GameRestart += HandleGameRestart;
			ParkingGame.Gameplay.GameManager.Instance.GameFinished += HandleGameFinished;
			if (ApplicationInitialization.IsInitialized)
			{
				// When there is no network, this forces 30 seconds, overriding the low-performance
				// length that InitParameters just chose.
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					bufferLengthSecondsHighPerformance = 30f;
					bufferLengthSeconds = 30f;
				}
			}
			base.enabled = false;
		}

		private void OnDestroy()
		{
			if (ParkingGame.Gameplay.GameManager.Instance != null)
			{
				ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
				ParkingGame.Gameplay.GameManager.Instance.GameRestart -= HandleGameRestart;
				ParkingGame.Gameplay.GameManager.Instance.GameFinished -= HandleGameFinished;
			}
		}

		private void HandleGameFinished()
		{
			StopAllCoroutines();
			StopRecording();
		}

		private void HandleGameRestart()
		{
			StopAllCoroutines();
			StopRecording();
		}

		private void HandleLevelLoaded()
		{
			ResetRecorderState();
			StartRecording();
		}

		private void ResetRecorderState()
		{
			recordingStartTime = -1f;
			recordingEndTime = 0f;
			ResetTimeEndLimit();
			ResetRecorders();
		}

		private void LateUpdate()
		{
			if (ParkingGame.Gameplay.GameManager.Instance.IsGameStarted && recorderState == RecorderState.Recording)
			{
				RecordAllObjects();
			}
		}

		private void InitParameters()
		{
			if (RunInLowPerformanceMode())
			{
				bufferLengthSeconds = bufferLengthSecondsLowPerformance;
			}
			else
			{
				bufferLengthSeconds = bufferLengthSecondsHighPerformance;
			}
		}

		public void SetTime(float time)
		{
			if (recorderState == RecorderState.Rewinding)
			{
				// The time is clamped to the window. For example, with a window of 20 to 50,
				// SetTime(60) shows 50. Calls in any state other than Rewinding are ignored.
				ParkingGame.Gameplay.GameManager.Instance.ElapsedTime = Mathf.Clamp(time, recordingStartTime, recordingEndTime);
				for (int i = 0; i < objectStateRecorders.Count; i++)
				{
					objectStateRecorders[i].SetFrame(ParkingGame.Gameplay.GameManager.Instance.ElapsedTime);
				}
				this.OnTimeSet(ParkingGame.Gameplay.GameManager.Instance.ElapsedTime);
			}
		}

		/// <summary>
		/// Unlike SetTime, this has no state check and no clamp, and it raises no TimeSet, so the
		/// forced animation can run while the state is ForcingRewind.
		/// </summary>
		private void SetTimeInternal(float time)
		{
			ParkingGame.Gameplay.GameManager.Instance.ElapsedTime = time;
			for (int i = 0; i < objectStateRecorders.Count; i++)
			{
				objectStateRecorders[i].SetFrame(ParkingGame.Gameplay.GameManager.Instance.ElapsedTime);
			}
		}

		public void SetTimeEndLimit(float rewindTimeEndLimit)
		{
			this.rewindTimeEndLimit = rewindTimeEndLimit;
		}

		private void ResetTimeEndLimit()
		{
			rewindTimeEndLimit = -1f;
		}

		private void ResetRecorders()
		{
			for (int i = 0; i < objectStateRecorders.Count; i++)
			{
				objectStateRecorders[i].Reset();
			}
		}

		public void StartRecording()
		{
			State = RecorderState.Recording;
		}

		public void StopRecording()
		{
			RewindOnDemandActive = false;
			State = RecorderState.Idle;
		}

		public void StartRewind()
		{
			RewindOnDemandActive = false;
			ParkingGame.Gameplay.GameManager.Instance.PauseLevel(true);
			// With a buffer of 30 and an elapsed time of 50, the window is 20 to 50. With an
			// elapsed time of 10, the start is Max(0, -20) = 0. A later rewind made before start +
			// buffer keeps the earlier start.
			if (recordingStartTime < 0f || ParkingGame.Gameplay.GameManager.Instance.ElapsedTime >= recordingStartTime + bufferLengthSeconds)
			{
				recordingStartTime = Mathf.Max(0f, ParkingGame.Gameplay.GameManager.Instance.ElapsedTime - bufferLengthSeconds);
			}
			recordingEndTime = ParkingGame.Gameplay.GameManager.Instance.ElapsedTime;
			for (int i = 0; i < objectStateRecorders.Count; i++)
			{
				objectStateRecorders[i].StartRewind(recordingEndTime);
			}
			// For example, with a window of 20 to 50 and a limit of 40, the end becomes 40 and the
			// limit is used up. The recorders were already told that the window ends at 50.
			if (rewindTimeEndLimit > recordingStartTime && rewindTimeEndLimit < recordingEndTime)
			{
				float recordingTimeFrom = recordingEndTime;
				recordingEndTime = rewindTimeEndLimit;
				ResetTimeEndLimit();
				if (forcedTimeRewind > 0f)
				{
					State = RecorderState.ForcingRewind;
					StartCoroutine(AnimateForcedTimeRewind(recordingTimeFrom, recordingEndTime));
					return;
				}
				State = RecorderState.Rewinding;
				SetTime(recordingEndTime);
				return;
			}
			State = RecorderState.Rewinding;
		}

		public void StopRewind(StopRewindMethod stopRewindMethod)
		{
			// Every recorder is handed the current time as the point where play resumes. Both stop
			// methods return to Recording.
			for (int i = 0; i < objectStateRecorders.Count; i++)
			{
				objectStateRecorders[i].StopRewind(ParkingGame.Gameplay.GameManager.Instance.ElapsedTime);
			}
			switch (stopRewindMethod)
			{
			case StopRewindMethod.Regular:
				ParkingGame.Gameplay.GameManager.Instance.PauseLevel(false);
				break;
			case StopRewindMethod.BulletTime:
				ParkingGame.Gameplay.GameManager.Instance.UnpauseBulletTime();
				break;
			}
			StartRecording();
		}

		private IEnumerator AnimateForcedTimeRewind(float recordingTimeFrom, float recordingTimeTo)
		{
			// This counts real time, so it advances regardless of Time.timeScale and reaches the
			// target after 0.5 seconds even while the level is paused.
			for (float startTime = Time.realtimeSinceStartup, elapsed = 0f; elapsed < forceRewindAnimationDuration; elapsed = Time.realtimeSinceStartup - startTime)
			{
				SetTimeInternal(Mathf.Lerp(recordingTimeFrom, recordingTimeTo, elapsed / forceRewindAnimationDuration));
				yield return null;
			}
			SetTime(recordingTimeTo);
			State = RecorderState.Rewinding;
		}

		public bool RunInLowPerformanceMode()
		{
			return Performance.DevicePerformance.Instance.ClassSlowerEqual(Performance.DevicePerformanceClass.Medium_Slow);
		}

		private void RecordAllObjects()
		{
			for (int i = 0; i < objectStateRecorders.Count; i++)
			{
				objectStateRecorders[i].RecordFrame(ParkingGame.Gameplay.GameManager.Instance.ElapsedTime);
			}
		}

		public void RegisterRecorder(IObjectStateRecorder recorder)
		{
			// The recorder is initialized with the current buffer length. Registering the same
			// recorder twice adds it twice.
			recorder.InitObject(bufferLengthSeconds);
			objectStateRecorders.Add(recorder);
			if (!base.enabled)
			{
				base.enabled = true;
			}
		}

		public void DeregisterRecorder(IObjectStateRecorder recorder)
		{
			objectStateRecorders.Remove(recorder);
			// Removing the last recorder disables the component, so LateUpdate stops running.
			if (base.enabled && objectStateRecorders.Count == 0)
			{
				base.enabled = false;
			}
		}

		private void OnStateChanged(RecorderState recorderState)
		{
			// The null check lets the event be raised safely when nobody has subscribed.
			if (this.StateChanged != null)
			{
				this.StateChanged(recorderState);
			}
		}

		private void OnRewindOnDemandStateChanged(bool state)
		{
			if (this.RewindOnDemandStateChanged != null)
			{
				this.RewindOnDemandStateChanged(state);
			}
		}

		private void OnTimeSet(float time)
		{
			if (this.TimeSet != null)
			{
				this.TimeSet(time);
			}
		}
	}
}
