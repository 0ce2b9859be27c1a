/*
 * Keeps one SwitchButton in a group switched on, like a radio group. Awake subscribes to every
 * button's events and keeps only the first default-on button's default. Each later selection
 * silently turns the previous button off, and unless allowButtonDisabling is set, switching off
 * the current button turns it back on.
 */
using UnityEngine;

public class SwitchButtonGroup : MonoBehaviour
{
    public SwitchButton[] buttons;
    public bool allowButtonDisabling;
    private SwitchButton currentButton;

    private void Awake()
    {
        if (buttons == null || buttons.Length == 0)
        {
            // With no buttons assigned, all SwitchButton children are used.
            buttons = GetComponentsInChildren<SwitchButton>();
        }

        foreach (var button in buttons)
        {
            button.StateChange += HandleButtonStateChange;
            button.Init += HandleInit;

            if (button.defaultState)
            {
                if (currentButton == null)
                {
                    currentButton = button;
                }
                else
                {
                    button.defaultState = false;
                }
            }
        }
    }

    private void HandleInit(SwitchButton button)
    {
        if (button.State)
        {
            foreach (SwitchButton otherButton in buttons)
            {
                // Clears every button without events, including this one, before re-enabling it,
                // so no StateChange fires.
                otherButton.SetStateWithoutEvent(false);
            }

            currentButton = button;
            button.SetStateWithoutEvent(true);
        }
    }

    private void HandleButtonStateChange(bool state, SwitchButton button)
    {
        if (state && currentButton != button)
	    {
            if (currentButton != null)
		    {
                currentButton.SetStateWithoutEvent(false);
		    }

            currentButton = button;
	    }
	    else if (!allowButtonDisabling && !state && currentButton == button)
	    {
            currentButton.State = true;
	    }
    }
}
