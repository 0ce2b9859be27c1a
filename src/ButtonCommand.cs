/*
 * Base component that finds a Button on its own object or, failing that, on a child. It subscribes
 * to the button's ButtonUp event and forwards each release to the overridable HandlePressed. When
 * the button plays a game-object animation, a release is dropped unless that animation's duration
 * has passed since the last accepted press.
 */
using UnityEngine;

public class ButtonCommand : MonoBehaviour
{
    public Button button;

    private float actionTime;

    protected virtual void Awake()
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }

        if (button == null)
        {
            button = GetComponentInChildren<Button>();
        }

        button.ButtonUp += HandleButtonUp;
    }

    protected virtual void OnDestroy()
    {
        if (button != null)
        {
            button.ButtonUp -= HandleButtonUp;
        }
    }

    protected virtual void HandleButtonUp(Button button)
    {
        if (button.buttonAnimationType == Button.ButtonAnimationType.UseGameObjectAnimation
            && button.gameObjectAnimation != null)
        {
            // Uses unscaled real time, so the throttle keeps working while Time.timeScale is zero.
            if (Time.realtimeSinceStartup - actionTime > button.gameObjectAnimation.animationTime)
            {
                actionTime = Time.realtimeSinceStartup;
                HandlePressed(button);
            }
            return;
        }

        HandlePressed(button);
    }

    protected virtual void HandlePressed(Button button) { }
}
