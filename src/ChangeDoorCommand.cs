/*
 * A button command that toggles a door flag and scores comfort. Closing the doors adds one Doors
 * point. Opening them scores the bus stop against its scheduled time and starts the bus stop
 * cutscene, and the button object then deactivates itself.
 */
using UnityEngine;
using ParkingGame.Scoring;
using ParkingGame.Gameplay;

public class ChangeDoorCommand : ButtonCommand
{
       
    #region Properties

    public bool DoorsOpened
    {
        get;
        set;
    }

    #endregion

    #region Methods

    protected override void HandlePressed(Button button)
    {
        if (DoorsOpened)
        {
            DoorsOpened = false;
            ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Doors, 1f);
        }
        else
        {
            DoorsOpened = true;
            // Seconds left until the scheduled stop, which is negative when late: a stop at 30
            // with 33 elapsed gives -3, so 3 Waypoint points are removed.
            float overTime = ComfortPoints.Instance.NextBusStopTime - GameManager.Instance.ElapsedTime;
            if(overTime < 0f)
            {
                //drop points the later you leave Waypoint
                ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Waypoint, overTime * -1f);
            }
            else
            {
                //else gain points
                ComfortPoints.Instance.IncreasePoints(ComfortPoints.ComfortPointsType.Waypoint, 1.0f);
            }
            ComfortPoints.Instance.StartBussStopCutscene();
        }
        gameObject.SetActive(false);
    }

    #endregion

}
