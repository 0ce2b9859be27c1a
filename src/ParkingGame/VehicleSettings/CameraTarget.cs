/*
 * Point that an outside camera preset (OutsideCameraSetting.Target) aims at.
 */
namespace ParkingGame.VehicleSettings
{
    public enum CameraTarget
    {
        Trailer,
        SensorBack,
        SensorFront,
        SensorLeft,
        SensorRight,
        SensorCenter,
        BusStop,
        SensorBonnet
    }
}
