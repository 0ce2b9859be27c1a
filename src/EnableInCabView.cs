/*
 * Shows this object only while the cabin camera is active and the current vehicle's camera
 * settings enable mirrors. The check runs again when a vehicle loads or the camera position
 * changes. forceMirrorOff keeps the object hidden, and clearing it re-runs the vehicle-load check.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.VehicleSettings;
using UnityEngine;

public class EnableInCabView : MonoBehaviour
{
    private bool mirrorOff;

    /// <summary>
    /// Forces the mirror to be set off, even when viewing from cabin
    /// </summary>
    public bool forceMirrorOff
    {
        private get { return mirrorOff; }
        set
        {
            // Acting only on a change keeps repeated assignments from re-running the check.
            if (mirrorOff != value)
            {
                mirrorOff = value;
                //Turn back on if value is false
                if (value == false)
                {
                    HandleVehicleLoaded();
                }
            }
        }
    }

    void Awake()
    {
        // Subscribing in Awake and unsubscribing only in OnDestroy keeps the handlers attached
        // while SetActive(false) hides the object, so later events can show it again.
        CameraSettingsManager.Instance.CameraPositionChanged += HandleCameraSettingsManagerInstanceCameraPositionChanged;
        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
    }

    void OnDestroy()
    {
        if (CameraSettingsManager.Instance != null)
        {
            CameraSettingsManager.Instance.CameraPositionChanged -= HandleCameraSettingsManagerInstanceCameraPositionChanged;
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
        }
    }

    void HandleVehicleLoaded()
    {
        // A vehicle load settles both outcomes, hiding the object when mirrors are unavailable or
        // forced off.
        if (!mirrorOff && VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.UseMirrors)
        {
            SetState(CameraSettingsManager.Instance.CurrentCamType == ParkingGame.Cameras.CameraType.Cabin);
        }
        else
        {
            SetState(false);
        }
    }

    void HandleCameraSettingsManagerInstanceCameraPositionChanged(RelativeCameraPosition position, ParkingGame.Cameras.CameraType cameraType)
    {
        // Unlike a vehicle load, a camera change leaves the current state untouched when mirrors
        // are off or forced off.
        if (!mirrorOff && VehicleSettingsManager.Instance.CurrentVehicleSettings.CameraSettings.UseMirrors)
        {
            SetState(cameraType == ParkingGame.Cameras.CameraType.Cabin);
        }
    }

    private void SetState(bool active)
    {
        gameObject.SetActive(active);
    }
}
