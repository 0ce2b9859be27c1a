/*
 * On Awake, activates the object only when the level's vehicle type appears in vehicles. Setting
 * disableForSelected inverts this, so the object is hidden for listed vehicles and shown for all
 * others.
 */
using UnityEngine;

public class EnableObjectForVehicle : MonoBehaviour
{
    public VehicleType[] vehicles;

    public bool disableForSelected;

    private void Awake()
    {
        bool enableObject = CheckVehicle();
        gameObject.SetActive(enableObject);
    }

    private bool CheckVehicle()
    {
        foreach (var vehicle in vehicles)
        {
            if (Settings.GameSettings.Instance.levelSettings.VehicleType == vehicle)
            {
                return !disableForSelected;
            }
        }

        return disableForSelected;
    }
}
