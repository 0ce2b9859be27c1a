/*
 * Keeps its GameObject active only while the level settings' vehicle type equals gameModeActive.
 * It checks once in Start and again on every VehicleTypeChanged event until destroyed.
 */
using Settings;
using UnityEngine;

public class ShowElementWithVehicle : MonoBehaviour
{
    public VehicleType gameModeActive;

    private void Start()
    {
        GameSettings.Instance.levelSettings.VehicleTypeChanged += HandleGameSettingsInstancelevelSettingsVehicleTypeChanged;
        SetObjectActive(GameSettings.Instance.levelSettings.VehicleType);
    }

    private void OnDestroy()
    {
        GameSettings.Instance.levelSettings.VehicleTypeChanged -= HandleGameSettingsInstancelevelSettingsVehicleTypeChanged;
    }
    void HandleGameSettingsInstancelevelSettingsVehicleTypeChanged(VehicleType vehicleType)
    {
        SetObjectActive(vehicleType);
    }
    void SetObjectActive(VehicleType vehicleType)
    {
        if (vehicleType == gameModeActive)
        {
            // activeInHierarchy is also false when a parent is inactive, so SetActive(true) may
            // run even if this object is already active itself.
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            if (gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
