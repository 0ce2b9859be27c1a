using UnityEngine;

public class SwitchObjectCommand : SwitchButtonCommand {

    public GameObject stateOn;
    public GameObject stateOff;

    protected override void HandleButtonStateChange(bool obj, SwitchButton button)
    {
        base.HandleButtonStateChange(obj,button);
        // Exactly one object is active: stateOn when obj is true.
        stateOn.SetActive(obj);
        stateOff.SetActive(!obj);
    }
}
