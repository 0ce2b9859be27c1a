/*
 * Shows the garage's current vehicle name on a Label, using a display alias when the table lists
 * one and the enum name otherwise. Start subscribes to the garage config's vehicle-type change
 * event and renders once right away, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using Garage;

public class SetGarageVehicleName : MonoBehaviour {
    public Label label;

    public static Dictionary<VehicleType,string> aliases = new Dictionary<VehicleType, string>()
    {
        {VehicleType.Car0,"实用卡车"},
        {VehicleType.Car1,"小面包车"},
        {VehicleType.Car2,"运货卡车"},
        {VehicleType.Car3,"摇篮升降机"},
        {VehicleType.Car4,"叉车"},
        {VehicleType.Car5,"MAINTENANCE VAN"},
        {VehicleType.Car6,"GOODS TRUCK"},
        {VehicleType.Car7,"BUGGY"},
        {VehicleType.Car8,"SMALL FORK LIFT"},
        {VehicleType.Car9,"DOUBLE TRUCK"},
        {VehicleType.ChevroletSilverado,"DEFENDER"},
        {VehicleType.SORcn12Bus,"BUS"},
        {VehicleType.ScaniaTruck,"SPECTER TRUCK"},
        {VehicleType.FlatbedTwoTruck,"RECOVERY FLATBED"},
        {VehicleType.KenworthW900,"CAR TRANSPORT"},
        {VehicleType.Car15,"MB520"},
        {VehicleType.Car16,"DELIVERY VAN"},
    };

    private void Awake()
    {
        // Falls back to a Label on the same GameObject when none is assigned in the inspector.
        if (label == null)
        {
            label = GetComponent<Label>();
        }
    }

    // Use this for initialization
    void Start () {
        GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged += HandleCurrentGarageVehicleTypeChanged;
        // IsDefined with a string checks for a named enum member, so a value with no name falls
        // back to the level settings' vehicle type.
        if(System.Enum.IsDefined(typeof(VehicleType), GarageConfigDataManager.Instance.Config.CurrentVehicleType.ToString()))
        {
            HandleCurrentGarageVehicleTypeChanged(GarageConfigDataManager.Instance.Config.CurrentVehicleType);
        }
        else
        {
            HandleCurrentGarageVehicleTypeChanged(Settings.GameSettings.Instance.levelSettings.VehicleType);
        }
	}
    void HandleCurrentGarageVehicleTypeChanged(VehicleType vehicleType)
    {
        string alias;
        // Types that are missing from aliases are shown by their enum member name.
        if (aliases.TryGetValue(vehicleType, out alias))
        {
            label.Text = alias;
        }
        else
        {
            label.Text = vehicleType.ToString();
        }
    }

    private void OnDestroy()
    {
        GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged -= HandleCurrentGarageVehicleTypeChanged;
    }
}
