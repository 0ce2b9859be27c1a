/*
 * On each press, searches the scene for a CarSportMode and calls ChangeMode on it if one is found.
 */
using UnityEngine;

public class SportCommand : ButtonCommand
{
    protected override void HandlePressed(Button button)
    {
        CarSportMode currentMode = (CarSportMode)FindObjectOfType(typeof(CarSportMode));

        if (currentMode != null)
            currentMode.ChangeMode();
    }
}
