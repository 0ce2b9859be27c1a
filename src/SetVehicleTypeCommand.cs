/*
 * When its button is pressed, runs the base command handling first and then stores the configured
 * vehicle type in the level settings.
 */
using UnityEngine;
using Settings;

public class SetVehicleTypeCommand : ButtonCommand
{
    public VehicleType vehicleType;

    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);
        GameSettings.Instance.levelSettings.VehicleType = vehicleType;
    }
}
