using UnityEngine;

public class SwitchObjectCommand : SwitchButtonCommand {

    public GameObject stateOn;
    public GameObject stateOff;

    protected override void HandleButtonStateChange(bool isOn, SwitchButton button)
    {
        base.HandleButtonStateChange(isOn,button);
        // Exactly one object is active: stateOn when isOn is true.
        stateOn.SetActive(isOn);
        stateOff.SetActive(!isOn);
    }
}
