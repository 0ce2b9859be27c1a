/*
 * On press, stops the rewind with the configured method and then chooses the outside camera from
 * the vehicle's driving direction. A direction of zero or more selects the back view, and one
 * below -0.05 selects the front view. A value such as -0.02 falls between the two and leaves the
 * camera as it is.
 */
using UnityEngine;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;
using CameraType = ParkingGame.Cameras.CameraType;

public class StopRewindCommand : ButtonCommand 
{
    public GameStateRecorder.StopRewindMethod stopMethod;

    public ToggleView toggleViewInstance;

	protected override void HandlePressed (Button button)
	{
		base.HandlePressed (button);

        GameStateRecorder.Instance.StopRewind(stopMethod);

        if(GameManager.Instance.Vehicle.DrivingDirection >= 0)
        {
            toggleViewInstance.ChangeCamera(CameraType.Outside, RelativeCameraPosition.Back);
        }
        else if(GameManager.Instance.Vehicle.DrivingDirection < -0.05)
        {
            toggleViewInstance.ChangeCamera(CameraType.Outside, RelativeCameraPosition.Front);
        }
	}
}
