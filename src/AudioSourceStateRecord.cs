using UnityEngine;

/// <summary>
/// stores volume and pitch of an audio source at a given frame time
/// </summary>
public class AudioSourceStateRecord : IFrameRecord
{
    public float FrameTime { get; set; }
    public float Volume;
    public float Pitch;

    public AudioSourceStateRecord()
    {
        // FrameTime -1 marks a record whose values have not been set yet.
        FrameTime = -1;
    }

    public AudioSourceStateRecord(float frameTime, AudioSource audioSource) : this()
    {
        SetRecordValue(frameTime, audioSource);
    }

    /// <summary>
    /// audioSource must not be null. Values are copied at call time, so later changes to the source
    /// are not tracked.
    /// </summary>
    public void SetRecordValue(float frameTime, AudioSource audioSource)
    {
        FrameTime = frameTime;
        Volume = audioSource.volume;
        Pitch = audioSource.pitch;
    }
}
