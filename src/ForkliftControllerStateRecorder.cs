/*
 * Records a ForkliftController's lifted and animating flags at fixed intervals and plays them
 * back, building on IntervalFrameRecorder. Awake waits frame by frame until GameStateRecorder
 * exists. Then, only if recording is enabled, it takes the forklift component and runs the base
 * Awake.
 */
using UnityEngine;
using ParkingGame;
using PortCustoms;

public class ForkliftControllerStateRecorder : IntervalFrameRecorder<ForkliftControllerRecord>
{
    private ForkliftControllerState forkliftControllerState;
    private ForkliftController forklift;
    private bool isLifted, isAnimating;
    private bool nextIsLifted, nextIsAnimating;

    public override IObjectState ObjectState { get { return forkliftControllerState; } }
    public override ForkliftControllerRecord[] Records { get { return forkliftControllerState.records; } }

    protected override void Awake()
    {
        // The base Awake is deferred because GameStateRecorder.Instance may not exist yet when
        // this object wakes.
        StartCoroutine("WaitForGameManager");
    }

    private System.Collections.IEnumerator WaitForGameManager()
    {
        while (GameStateRecorder.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
        GameManager_Instance_LevelLoaded();
    }

    private void GameManager_Instance_LevelLoaded()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            forklift = GetComponent<ForkliftController>();
            base.Awake();
        }
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);
        // The buffer holds one record per interval, rounded up. For example, 10 s with an interval
        // of 0.3 s gives CeilToInt(33.33) = 34 records.
        forkliftControllerState = new ForkliftControllerState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
    }

    public override void RecordFrame(float time)
    {
        // forklift stays null when recording is disabled, so no frames are written.
        if (forklift != null)
        {
            base.RecordFrame(time);
        }
    }

    protected override void SetObjectState(ForkliftControllerRecord record, ForkliftControllerRecord recordNext, float interpolationProgress)
    {
        isAnimating = record.isAnimating;
        isLifted = record.isLifted;

        if (recordNext != null)
        {
            nextIsAnimating = recordNext.isAnimating;
            nextIsLifted = recordNext.isLifted;
        }

        // The flags are not interpolated. The forklift takes the earlier record's values whatever
        // interpolationProgress is.
        forklift.SetValues(isLifted, isAnimating);
    }

    protected override void SetRecordValue(float time, ref ForkliftControllerRecord record)
    {
        record.SetRecordValue(time, forklift);
    }
}
