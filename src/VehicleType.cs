/// <summary>
/// Their names form part of the settings resource path; Undefined has the same value as None, 18.
/// </summary>
public enum VehicleType
{
    Car0,
    Car1,
    Car2,
    Car3,
    Car4,
    Car5,
    Car6,
    Car7,
    Car8,
    Car9,
    ChevroletSilverado,
    SORcn12Bus,
    ScaniaTruck,
    FlatbedTwoTruck,
    KenworthW900,
    Car15,
    Car16,
    Truck,
    None,
    Undefined = None
}
