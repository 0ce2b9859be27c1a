/// <summary>
/// Pairs a relative camera position with a camera type. Both are set by the constructor and exposed
/// read-only. It also declares a nested enum KeyC whose six members have the explicit values 0 to
/// 5.
/// </summary>
public class CameraTypes
{
    public ParkingGame.Cameras.CameraType Type { get => currentType; }
    public ParkingGame.Cameras.RelativeCameraPosition Position { get => currentPosition; }

    private ParkingGame.Cameras.RelativeCameraPosition currentPosition;
    private ParkingGame.Cameras.CameraType currentType;

    public CameraTypes(ParkingGame.Cameras.RelativeCameraPosition position, ParkingGame.Cameras.CameraType type)
    {
        currentPosition = position;
        currentType = type;
    }

    public enum KeyC { Back = 0, Outside = 1, Center = 2, Front = 3, Right = 4, Left = 5}
}
