/*
 * Replay recorder for the AudioSource on its object. SetRecordValue stores the source's volume and
 * pitch into a record. SetObjectState writes them back, lerping toward the next record by
 * interpolationProgress.
 */
using UnityEngine;
using ParkingGame;

/// <summary>
/// Records an audio source's volume and pitch at intervals and restores them, blended between
/// records, during rewind.
/// </summary>
public class AudioSourceStateRecorder : IntervalFrameRecorder<AudioSourceStateRecord>
{
    private AudioSourceState audioSourceState;
    private AudioSource recordedAudioSource;

    public override IObjectState ObjectState { get { return audioSourceState; } }
    public override AudioSourceStateRecord[] Records { get { return audioSourceState.records; } }

    protected override void Awake()
    {
        recordedAudioSource = GetComponent<AudioSource>();
        base.Awake();
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);
        // Runs after base.InitObject and sizes the state at one record per interval, rounded up. A
        // 10 s buffer at a 0.3 s interval gives ceil(33.3) = 34 records.
        audioSourceState = new AudioSourceState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
    }

    public override void RecordFrame(float time)
    {
        // Objects without an AudioSource record nothing.
        if (recordedAudioSource != null)
        {
            base.RecordFrame(time);
        }
    }

    protected override void SetObjectState(AudioSourceStateRecord record, AudioSourceStateRecord recordNext, float interpolationProgress)
    {
        float volume = record.Volume;
        float pitch = record.Pitch;

        // With no next record, the stored values are applied as they are. With one, progress 0.5
        // between volumes 0.2 and 0.6 gives 0.4.
        if (recordNext != null)
        {
            volume = Mathf.Lerp(volume, recordNext.Volume, interpolationProgress);
            pitch = Mathf.Lerp(pitch, recordNext.Pitch, interpolationProgress);
        }

        recordedAudioSource.volume = volume;
        recordedAudioSource.pitch = pitch;
    }

    protected override void SetRecordValue(float time, ref AudioSourceStateRecord record)
    {
        record.SetRecordValue(time, recordedAudioSource);
    }
}
