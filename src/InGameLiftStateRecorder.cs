using UnityEngine;
using ParkingGame;

/// <summary>
/// Records the lift's height, floor, sequence step and triggered flag at intervals and restores
/// them during rewind through InGameLift.PrepareForRewind, SetValues and PlayAnimationAfterRewind.
/// </summary>
public class InGameLiftStateRecorder : IntervalFrameRecorder<InGameLiftRecord>
{
    private InGameLiftState inGameLiftState;
    private InGameLift lift;

    public override IObjectState ObjectState { get { return inGameLiftState; } }
    public override InGameLiftRecord[] Records { get { return inGameLiftState.records; } }

    protected override void Awake()
    {
        StartCoroutine("WaitForGameManager");
    }

    private System.Collections.IEnumerator WaitForGameManager()
    {
        while (GameStateRecorder.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
        InitRecording();
    }

    private void InitRecording()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            lift = GetComponent<InGameLift>();
            base.Awake();
        }
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);
        inGameLiftState = new InGameLiftState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
    }

    public override void RecordFrame(float time)
    {
        // The lift's transform is known only once the lift has started.
        if (lift != null && lift.myTransform != null)
        {
            base.RecordFrame(time);
        }
    }

    public override void StartRewind(float time)
    {
        base.StartRewind(time);
        lift.PrepareForRewind();
    }

    public override void StopRewind(float time)
    {
        base.StopRewind(time);
        lift.PlayAnimationAfterRewind();
    }

    protected override void SetObjectState(InGameLiftRecord record, InGameLiftRecord recordNext, float interpolationProgress)
    {
        float currentY = record.currentY;

        // The height blends between records; floor, sequence and flag switch at the earlier record.
        if (recordNext != null)
        {
            currentY = Mathf.Lerp(record.currentY, recordNext.currentY, interpolationProgress);
        }

        lift.SetValues(currentY, record.currentFloor, record.currentSequenceNumber, record.currentTriggered);
    }

    protected override void SetRecordValue(float time, ref InGameLiftRecord record)
    {
        record.SetRecordValue(time, lift);
    }
}
