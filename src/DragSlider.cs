/*
 * Touch slider that maps a touch's world position along one axis of a bounds object to a 0..1
 * value, moves a handle to match and scales an optional bar on the same axis; every assignment to
 * Value raises ValueChanged. The touch handlers clamp the handle and compute a desired value,
 * which is applied at once when lerpValue is off. When lerpValue is on, the component enables
 * itself so Update eases toward that value, and disables itself when close. It starts disabled, so
 * Update runs only while easing.
 */
using UnityEngine;
using System;

public class DragSlider : TouchSurface 
{
    public Transform sliderHandle;
    public Transform currentValueBar;
    public BoundsObject slideBounds;
    [RangeAttribute(0, 1)]
    public float defaultValue = 1f;
    public Alignment alignment;
    public float lerpSpeed = 8f;
    public bool lerpValue;

    public float Value
    {
        get { return sliderValue; }
        private set
        {
            this.sliderValue = value;
            OnValueChanged(value);
        }
    }

    private float lerpBuffer = 0.0005f;
    private float sliderValue;
    private float desiredValue;
    private int intAlignment;
    private Bounds dragBounds;
    private float lastRealTime;
    private Vector3 tmpScale;

    public event Action<float> ValueChanged;

    protected override void Start()
    {
        base.Start();

        if (slideBounds == null)
            slideBounds = GetComponent<BoundsObject>();

        // Alignment is used as a Vector3 component index, so its int value must be 0, 1 or 2,
        // meaning x, y or z.
        intAlignment = (int)alignment;

        SetValue(defaultValue);
        enabled = false;
    }

    void Update()
    {
        // The step is real seconds since the last frame times lerpSpeed: 0.016 s at 8 closes 12.8%
        // of the gap per frame. Mathf.Lerp clamps the factor, so a pause longer than 1/lerpSpeed
        // seconds snaps straight to the target.
        Value = Mathf.Lerp(Value, desiredValue, (Time.realtimeSinceStartup - lastRealTime) * lerpSpeed);
        SetBar();

        if (Mathf.Abs(Value - desiredValue) < lerpBuffer)
        {
            enabled = false;
        }

        lastRealTime = Time.realtimeSinceStartup;
    }

    public override void HandleColliderTouchDown(ObserverTouch touch)
    {
        base.HandleColliderTouchDown(touch);
        
        // Easing runs only with lerpValue. lastRealTime is reset so the first eased step does not
        // count the time since the previous drag.
        enabled = lerpValue;
        lastRealTime = Time.realtimeSinceStartup;
        
        dragBounds = slideBounds.Bounds;

        HandleSliderMove(touch.worldPosition);
    }

    public override void HandleColliderMoving(ObserverTouch touch)
    {
        base.HandleColliderMoving(touch);

        HandleSliderMove(touch.worldPosition);
        
        if (lerpValue)
        {
            if (Mathf.Abs(Value - desiredValue) > lerpBuffer && !enabled)
            {
                enabled = true;
            }
        }
        else
        {
            SetBar();
        }
    }

    public override void HandleColliderEndMove(ObserverTouch touch)
    {
        base.HandleColliderEndMove(touch);

        if (!lerpValue)
            enabled = false;
    }

    public override void HandleColliderTouchCancel(ObserverTouch touch)
    {
        base.HandleColliderTouchCancel(touch);

        if (!lerpValue)
            enabled = false;
    }

    public override void HandleColliderTouchUp(ObserverTouch touch)
    {
        base.HandleColliderTouchUp(touch);
        
        if (!lerpValue)
            enabled = false;
    }

    void HandleSliderMove(Vector3 touchPosition)
    {
        SetHandlePosition(touchPosition);
        CalculateValue();
    }

    void SetHandlePosition(Vector3 touchPosition)
    {
        var worldPosition = sliderHandle.position;
        // Only the aligned axis follows the touch, clamped to the bounds captured at touch down.
        // The other axes keep the handle's world position before it is converted to parent-local
        // space.
        worldPosition[intAlignment] = Mathf.Clamp(touchPosition[intAlignment], dragBounds.min[intAlignment], dragBounds.max[intAlignment]);

        var newPosition = worldPosition;
        if (sliderHandle.parent != null)
            newPosition = sliderHandle.parent.InverseTransformPoint(newPosition);

        sliderHandle.localPosition = newPosition;
    }

    void CalculateValue()
    {
        // Example: bounds min 2 and size 4 on the axis with the handle at 3 gives (3 - 2) / 4 =
        // 0.25.
        desiredValue = (sliderHandle.position[intAlignment] - dragBounds.min[intAlignment]) / dragBounds.size[intAlignment];

        if (!lerpValue)
        {
            Value = desiredValue;
        }
    }

    public void SetValue(float value)
    {
        SetValueWithoutEvent(value);
        Value = value;
    }

    public void SetValueWithoutEvent(float value)
    {
        dragBounds = slideBounds.Bounds;

        value = Mathf.Clamp01(value);
        // Writes the backing fields directly, so ValueChanged does not fire here. Current and
        // desired are both set, so no easing follows; SetValue raises the event afterwards.
        this.sliderValue = value;
        this.desiredValue = value;
        SetBar();

        var worldPosition = sliderHandle.position;
        worldPosition[intAlignment] = dragBounds.min[intAlignment] + (dragBounds.size[intAlignment] * Value);

        SetHandlePosition(worldPosition);
    }

    void SetBar()
    {
        if (currentValueBar != null)
        {
            tmpScale = currentValueBar.transform.localScale;
            Debug.Log(tmpScale);
            tmpScale[intAlignment] = Value;
            currentValueBar.transform.localScale = tmpScale;
        }
    }

    void OnValueChanged(float val)
    {
        if (ValueChanged != null)
        {
            ValueChanged(val);
        }
    }
}
