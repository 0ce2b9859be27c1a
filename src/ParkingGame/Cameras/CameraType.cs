/*
 * Camera kinds; Outside is the default value 0.
 */
namespace ParkingGame.Cameras
{
    public enum CameraType
    {
        Outside,
        Cabin,
        Car
    }
}
