/*
 * A switch button command holding a camera type and a relative camera position.
 */
using UnityEngine.EventSystems;

namespace ParkingGame.Cameras
{
    public class CameraPositionCommand : SwitchButtonCommand
    {
        #region Fields

        public CameraType cameraType;
        public RelativeCameraPosition cameraPosition;
        #endregion
    }
}
