using UnityEngine;

/// <summary>
/// Input control whose value is set by code, e.g. by an on-screen joystick. The name may be set
/// after the component is added; the control registers again under the new name when it is set.
/// </summary>
public class AnalogInputHelper : InputControll
{
    private string registeredName;

    public void SetValue(float value)
    {
        if (registeredName != name)
        {
            registeredName = name;
            PlayerInput.Instance.RegisterControll(this);
        }
        Value = value;
    }
}
