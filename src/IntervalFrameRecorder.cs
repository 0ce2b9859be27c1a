/*
 * Base for components that snapshot an object's state into a circular array of records at a set
 * interval and replay it during rewind. It registers with GameStateRecorder on Awake when
 * recording is enabled and deregisters on destroy. InitObject picks the interval, RecordFrame
 * writes at most one record per interval, and SetFrame applies the record for a requested time.
 * Subclasses supply the Records buffer, fill a record in SetRecordValue and apply one record, or
 * two with interpolation, in SetObjectState.
 */
using UnityEngine;
using ParkingGame;

public abstract class IntervalFrameRecorder<T> : MonoBehaviour, IObjectStateRecorder where T : class, IFrameRecord
{
	public float recordIntervalHighPerformance = 1f / 10f;

	public float recordIntervalLowPerformance = 0.3f;

	/// <summary>
	/// Overwritten by InitObject with the high or low performance interval.
	/// </summary>
	protected float recordInterval = 1f / 10f;

	protected float nextRecordTime;

	/// <summary>
	/// Slot the next record is written to; it wraps to 0 after the last slot.
	/// </summary>
	protected int currentRecordIndex;

	/// <summary>
	/// Set to the slot index of the newest record, so SetFrame can divide recordingTime by it to
	/// get the average seconds per record.
	/// </summary>
	protected int recordedFrames;

	protected float recordingTime;

	public float BufferLengthSeconds { get; private set; }

	public abstract IObjectState ObjectState { get; }

	public abstract T[] Records { get; }

	protected abstract void SetObjectState(T record, T recordNext, float interpolationProgress);

	protected abstract void SetRecordValue(float time, ref T record);

	protected virtual void Awake()
	{
		if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
		{
			GameStateRecorder.Instance.RegisterRecorder(this);
		}
	}

	protected virtual void OnDestroy()
	{
		if (GameStateRecorder.Instance != null)
		{
			GameStateRecorder.Instance.DeregisterRecorder(this);
		}
	}

	public virtual void RecordFrame(float time)
	{
		RecordFrameAtInterval(time);
	}

	public virtual void SetFrame(float time)
	{
		// Reset sets recordingTime to zero, so playback does nothing until a record has been
		// written at a nonzero time.
		if (recordingTime != 0f)
		{
			float secondsPerFrame = recordingTime / recordedFrames;
			// Newest record at slot 5 with time 0.5 gives 0.1 seconds per record, so a request for
			// 0.25 starts the search at slot 2.
			int estimatedIndex = (int)(time / secondsPerFrame);
			int frameIndex = GetFrameIndex(time, estimatedIndex);
			T record = Records[frameIndex];
			// Recording resumes just after the shown frame, so the records that follow it get
			// overwritten.
			currentRecordIndex = IncrementIndex(frameIndex);
			nextRecordTime = record.FrameTime + recordInterval;
			T nextRecord = Records[IncrementIndex(frameIndex)];
			if (nextRecord != null && nextRecord.FrameTime > record.FrameTime)
			{
				// Records at 0.2 and 0.3 with a request for 0.25 give a progress of 0.5.
				float interpolationProgress = (time - record.FrameTime) / (nextRecord.FrameTime - record.FrameTime);
				SetObjectState(record, nextRecord, interpolationProgress);
			}
			else
			{
				SetObjectState(record, null, 0f);
			}
		}
	}

	public virtual void StartRewind(float time)
	{
		RecordObjectState(time);
	}

	public virtual void StopRewind(float time)
	{
	}

	public virtual void InitObject(float bufferLengthSeconds)
	{
		if (GameStateRecorder.Instance.RunInLowPerformanceMode())
		{
			recordInterval = recordIntervalLowPerformance;
		}
		else
		{
			recordInterval = recordIntervalHighPerformance;
		}
		BufferLengthSeconds = bufferLengthSeconds;
	}

	public virtual void Reset()
	{
		currentRecordIndex = 0;
		recordingTime = 0f;
		recordedFrames = 0;
		nextRecordTime = 0f;
	}

	/// <summary>
	/// Walks the ring from the estimated slot toward the requested time. A FrameTime of -1 marks an
	/// empty slot and stops the walk. If the walk takes more steps than there are slots, the
	/// closest record seen so far is returned.
	/// </summary>
	protected int GetFrameIndex(float frameTime, int aproximateFrameIndex)
	{
		T record = Records[aproximateFrameIndex];
		if (frameTime == record.FrameTime)
		{
			return aproximateFrameIndex;
		}
		int index = aproximateFrameIndex;
		if (record.FrameTime > frameTime)
		{
			int steps = 0;
			int closestIndex = aproximateFrameIndex;
			while (record.FrameTime != -1f && record.FrameTime > frameTime)
			{
				index = DecrementIndex(index);
				record = Records[index];
				if (Mathf.Abs(frameTime - Records[closestIndex].FrameTime) > Mathf.Abs(frameTime - record.FrameTime))
				{
					closestIndex = index;
				}
				steps++;
				if (steps > Records.Length)
				{
					index = closestIndex;
					break;
				}
			}
		}
		else
		{
			int steps = 0;
			int closestIndex = aproximateFrameIndex;
			while (record.FrameTime != -1f && record.FrameTime < frameTime)
			{
				index = IncrementIndex(index);
				record = Records[index];
				if (Mathf.Abs(frameTime - Records[closestIndex].FrameTime) > Mathf.Abs(frameTime - record.FrameTime))
				{
					closestIndex = index;
				}
				steps++;
				if (steps > Records.Length)
				{
					index = closestIndex;
					break;
				}
			}
			// The forward walk stops on the first record at or past the requested time, so it
			// steps back one slot to the record before it.
			if (steps < Records.Length)
			{
				index = DecrementIndex(index);
			}
		}
		return index;
	}

	private int IncrementIndex(int index)
	{
		return (index + 1) % Records.Length;
	}

	private int DecrementIndex(int index)
	{
		// Adding the length keeps the result non-negative, so slot 0 steps back to the last slot.
		return (index - 1 + Records.Length) % Records.Length;
	}

	protected void RecordFrameAtInterval(float time, bool force = false)
	{
		// With force set, a record is written even before the interval has elapsed.
		if (nextRecordTime <= time || force)
		{
			RecordObjectState(time);
		}
	}

	protected virtual void RecordObjectState(float time)
	{
		nextRecordTime = time + recordInterval;
		recordedFrames = currentRecordIndex;
		recordingTime = time;
		SetRecordValue(time, ref Records[currentRecordIndex]);
		currentRecordIndex = IncrementIndex(currentRecordIndex);
	}
}
