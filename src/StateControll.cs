/*
 * Touch control that steps an integer State between minState and maxState, optionally wrapping
 * around, and raises StateChange with the new and previous state. On release after a tap, or at
 * the end of a drag, the touch is compared along one chosen screen axis. A slide of at least the
 * minimum distance moves the state in the slide's direction. A shorter touch is decided by which
 * side of the object's screen position it landed on.
 */
using UnityEngine;
using System;

public class StateControll : TouchSurface
{
    public int maxState;
    public int minState;
    public StateControll.Axis axis;
    public int defaultState;
    public bool allowRotateState;

    public event Action<int, int> StateChange;
    /// <summary>
    /// Screen-space distance along the axis that separates a slide from a tap.
    /// </summary>
    private float minimumSlideDistance = 5f;

    public int State { get; protected set; }

    public int LastState { get; protected set; }

    private Camera cam;

    protected bool wasMoving;
    protected Vector3 touchDownPosition;

    protected override void Start()
    {
        base.Start();
        State = defaultState;
        LastState = defaultState;
        cam = DragObserver.Instance.Cam;
        OnStateChange();
    }

    protected void ResetState()
    {
        State = defaultState;
        LastState = defaultState;
        OnStateChange();
    }

    private Vector3 GetRelativePosition()
    {
        return cam.WorldToScreenPoint(transform.position);
    }

    public override void HandleColliderTouchUp(ObserverTouch touch)
    {
        base.HandleColliderTouchUp(touch);

        // After a drag, HandleColliderEndMove has already changed the state, so the release is
        // ignored.
        if (!wasMoving)
        {
            ChangeState(touch);
        }
    }

    public override void HandleColliderEndMove(ObserverTouch touch)
    {
        wasMoving = true;
        base.HandleColliderEndMove(touch);
        ChangeState(touch);
    }

    public override void HandleColliderTouchDown(ObserverTouch touch)
    {
        wasMoving = false;
        base.HandleColliderTouchDown(touch);

        touchDownPosition = touch.position;
    }

    private void ChangeState(ObserverTouch touch)
    {
        var relativePosition = GetRelativePosition();
        // The Axis value indexes the vector component: x is 0, y is 1 and z is 2.
        float relativeDistance = Mathf.Abs(touch.position[(int)axis] - touchDownPosition[(int)axis]);

        // For example, on the x axis a touch down at 100 and release at 103 is a 3-pixel tap; if
        // the object sits at screen x 90, the release lies right of it and the state increases.
        if ((touch.position[(int)axis] > touchDownPosition[(int)axis] &&
            //  zmiana pozycji i duża odległość
            relativeDistance >= minimumSlideDistance) ||
            (touch.position[(int)axis] > relativePosition[(int)axis] &&
            relativeDistance < minimumSlideDistance))
        {
            IncreaseState();
        }
        //tak samo w przechylej wersji
        else if ((touch.position[(int)axis] < touchDownPosition[(int)axis] &&
            relativeDistance >= minimumSlideDistance) ||
            (touch.position[(int)axis] <= relativePosition[(int)axis] &&
            relativeDistance < minimumSlideDistance))
        {
            DecreaseState();
        }
    }

    public void IncreaseState()
    {
        if (State < maxState)
        {
            LastState = State;
            State++;
            OnStateChange();
        }
        else if (allowRotateState)
        {
            LastState = State;
            State = minState;
            OnStateChange();
        }
    }

    public void DecreaseState()
    {
        if (State > minState)
        {
            LastState = State;
            State--;
            OnStateChange();
        }
        else if (allowRotateState)
        {
            LastState = State;
            State = maxState;
            OnStateChange();
        }
    }

    /// <summary>
    /// Updates State and LastState without raising StateChange and without clamping to the min and
    /// max range.
    /// </summary>
    public virtual void SetStateWithoutEvent(int state)
    {
        LastState = State;
        State = state;
    }

    protected virtual void OnStateChange()
    {
        if (StateChange != null)
        {
            StateChange(State, LastState);
        }
    }

    public enum Axis
    {
        x,
        y,
        z
    }
}
