/*
 * Level element whose trigger collider reports enters and exits to LowCameraTriggerManager,
 * passing its pitch angle on enter. It stores that angle in the element parameters under
 * "LowPitchAngle" when saving and reads it back when loading.
 */
using System.Collections.Generic;
using ParkingGame.Levels;
using UnityEngine;

[RequireComponent (typeof (Collider))]
public class LowCameraTrigger : NestedLevelElement
{
    public int lowPitchAngle = 20;

    public int LowPitchAngle
    {
        get { return lowPitchAngle; }
        set { lowPitchAngle = value; }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (LowCameraTriggerManager.Instance != null)
        {
            LowCameraTriggerManager.Instance.OnTriggerEnterr(collider, lowPitchAngle);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (LowCameraTriggerManager.Instance != null)
        {
            LowCameraTriggerManager.Instance.OnTriggerExit(collider);
        }
    }

    protected override void ElementParametersSaving()
    {
        base.ElementParametersSaving();

        SaveCoreParameters();
    }

    protected override void ElementParametersLoaded()
    {
        base.ElementParametersLoaded();

        LoadCoreParameters();
    }

    private void SaveCoreParameters()
    {
        if (elementParameters == null)
        {
            elementParameters = new Dictionary<object, object>();
        }

        elementParameters["LowPitchAngle"] = LowPitchAngle;
    }

    private void LoadCoreParameters()
    {
        // The unboxing cast needs an int stored under this key, as SaveCoreParameters writes it.
        LowPitchAngle = (int)elementParameters["LowPitchAngle"];
    }
}
