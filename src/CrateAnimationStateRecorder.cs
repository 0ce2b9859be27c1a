/*
 * Records a crate animation's current value, visibility and animating flag at fixed intervals, and
 * plays recorded frames back onto that animation. Awake does not set up the base class straight
 * away. It starts a coroutine that waits at each end of frame until GameStateRecorder.Instance
 * exists, and only if recording is enabled does it fetch the CrateAnimation component and run
 * base.Awake. InitObject sizes the record array from the buffer length and the record interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame;
using PortCustoms;

public class CrateAnimationStateRecorder : IntervalFrameRecorder<CrateAnimationRecord>
{
    private CrateAnimationState crateAnimationState;
    public override IObjectState ObjectState { get => crateAnimationState; }
    public override CrateAnimationRecord[] Records { get => crateAnimationState.records; }

    private CrateAnimation recordedAnimation;

    private float currentValue;
    private bool isVisible;
    private bool isAnimating;
    private float nextCurValue;
    private bool nextIsVisible;
    private bool nextIsAnimating;

    protected override void Awake()
    {
        StartCoroutine("WaitForGameManager");
    }

    IEnumerator WaitForGameManager()
    {
        while (GameStateRecorder.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
        GameManager_Instance_LevelLoaded();
    }

    void GameManager_Instance_LevelLoaded()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            recordedAnimation = GetComponent<CrateAnimation>();

            base.Awake();
        }
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);
        // There is one record per interval, rounded up: a 10 s buffer at a 0.25 s interval gives
        // 40 records, and at 0.3 s it gives ceil(33.3) = 34.
        crateAnimationState = new CrateAnimationState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
    }

    public override void RecordFrame(float time)
    {
        // recordedAnimation stays null when recording was disabled or the component is absent, and
        // then no frames are recorded.
        if (recordedAnimation != null)
        {
            base.RecordFrame(time);
        }
    }

    protected override void SetObjectState(CrateAnimationRecord record, CrateAnimationRecord recordNext, float interpolationProgress)
    {
        currentValue = record.currentValue;
        isAnimating = record.isAnimating;
        isVisible = record.isVisible;

        if(recordNext != null)
        {
            nextCurValue = recordNext.currentValue;
            nextIsAnimating = recordNext.isAnimating;
            nextIsVisible = recordNext.isVisible;
        }

        recordedAnimation.SetValues(currentValue, isVisible, isAnimating, interpolationProgress);
    }

    protected override void SetRecordValue(float time, ref CrateAnimationRecord record)
    {
        record.SetRecordValue(time, recordedAnimation);
    }
}
