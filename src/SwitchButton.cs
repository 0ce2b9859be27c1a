using System;
using UnityEngine;

[RequireComponent(typeof(ObserverCollider))]
public class SwitchButton : Button
{
    bool state;
    public bool State
    {
        get{return state;}
        set
        {
            state = value;
            SetButtonVisualState();
            OnStateChange();
        }
    }

    public bool defaultState;

    public event Action<SwitchButton> Init;
    public event Action<bool, SwitchButton> StateChange;

    protected override void Start ()
    {
        base.Start();
        // The State setter already refreshes visuals and raises StateChange, so listeners get
        // StateChange before Init.
        State = defaultState;
        SetButtonVisualState();
        OnInit();
    }

    public override void HandleColliderTouchUp ( ObserverTouch touch )
    {
        base.HandleColliderTouchUp(touch);
        // Toggles through the field but repeats the setter's steps, so visuals and StateChange
        // stay in step.
        state = !state;
        SetButtonVisualState();
        OnStateChange();
    }

    /// <summary>
    /// Sets state and visuals without raising StateChange, for syncing from stored data without
    /// listeners reacting.
    /// </summary>
    public void SetStateWithoutEvent(bool state)
    {
        this.state = state;
        SetButtonVisualState();
    }

    protected override void AnimateUp ()
    {
        //Needed because of the parent Button class. We dont want to use this method here, so lets leave it empty.
    }

    protected override void AnimateDown ()
    {
        //Needed because of the parent Button class. We dont want to use this method here, so lets leave it empty.
    }

    protected override void AnimateCancel ()
    {
        //Needed because of the parent Button class. We dont want to use this method here, so lets leave it empty.
    }

    protected virtual void SetButtonVisualState ()
    {
        // Calls the base animations directly, since the overrides are empty: the pressed look
        // means on and the cancel look means off.
        if(State)
        {
            base.AnimateDown();
        }
        else
        {
            base.AnimateCancel();
        }
    }

    public virtual void OnInit ()
    {
        if(Init != null)
        {
            Init (this);
        }
    }

    protected virtual void OnStateChange ()
    {
        if(StateChange != null)
        {
            StateChange(State, this);
        }
    }
}
