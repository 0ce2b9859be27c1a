/*
 * Switch button that stands for one steering hand, handValue, and keeps its on state in step with
 * SteeringButtonsControll. The first SteeringHandSet event sets the initial state, then is
 * unsubscribed. From then on, SteeringHandChanged keeps the button matched. Turning the button on
 * sets this hand as the steering hand.
 */
using UnityEngine;

public class SetSteeringLayoutHandCommand : SwitchButtonCommand
{
    public SteeringHand handValue;

    protected override void Awake()
    {
        base.Awake();
        SteeringButtonsControll.Instance.SteeringHandSet += HandleSteeringButtonsControllInstanceSteeringHandSet;
    }

    protected void OnDestroy()
    {

        if (SteeringButtonsControll.Instance)
        {
            SteeringButtonsControll.Instance.SteeringHandChanged -= HandleSteeringHandChanged;
        }
    }

    private void HandleSteeringButtonsControllInstanceSteeringHandSet(SteeringHand hand)
    {
        SteeringButtonsControll.Instance.SteeringHandSet -= HandleSteeringButtonsControllInstanceSteeringHandSet;
        // The button starts on only if the hand just set is this button's hand.
        button.defaultState = hand == handValue;
        button.SetStateWithoutEvent(button.defaultState);
        button.OnInit();
        SteeringButtonsControll.Instance.SteeringHandChanged += HandleSteeringHandChanged;
    }

    private void HandleSteeringHandChanged(SteeringHand hand)
    {
        // Changes state only on a mismatch: on for the matching hand, off for any other hand.
        if(button.State && hand != handValue) button.SetStateWithoutEvent(false);
        else if (!button.State && hand == handValue) button.SetStateWithoutEvent(true);
    }

    protected override void HandleButtonStateChange(bool isOn, SwitchButton button)
    {
        base.HandleButtonStateChange(isOn, button);
        // Turning off sends nothing; the hand changes only when some button turns on.
        if(isOn) SteeringButtonsControll.Instance.SetSteeringHand(handValue);
    }
}
