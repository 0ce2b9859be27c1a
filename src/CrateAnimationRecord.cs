using UnityEngine;

/// <summary>
/// One replay frame of a crate's fade; FrameTime of -1 marks a record never filled.
/// </summary>
public class CrateAnimationRecord : IFrameRecord
{
    public float FrameTime { get; set; }
    public float currentValue;
    public bool isVisible;
    public bool isAnimating;

    public CrateAnimationRecord()
    {
        FrameTime = -1;
    }

    /// <summary>
    /// Copies the crate's alpha and flags at call time.
    /// </summary>
    public void SetRecordValue(float frameTime, PortCustoms.CrateAnimation crateAnimation)
    {
        FrameTime = frameTime;
        currentValue = crateAnimation.currentValue.a;
        isVisible = crateAnimation.isVisible;
        isAnimating = crateAnimation.isAnimating;
    }
}
