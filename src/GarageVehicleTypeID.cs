using UnityEngine;

/// <summary>
/// Marks an object, such as a slide list element, as standing for one vehicle type.
/// </summary>
public class GarageVehicleTypeID : MonoBehaviour
{
    public VehicleType vehicleType;
}
