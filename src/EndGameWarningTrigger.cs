/*
 * Shows the level-end zone warning when a vehicle enters the area, counting colliders so that
 * overlapping colliders of the same vehicle trigger it once.
 */
using UnityEngine;

public class EndGameWarningTrigger : VehicleActionTrigger
{
    private int collidersInWarningArea;

    protected override void ResetTriggerState()
    {
        collidersInWarningArea = 0;

    }

    protected override void VehicleEnteredTrigger(Collider collider)
    {
        // Only the first collider in shows the message; it shows again only after the count has
        // dropped back to zero.
        if (collidersInWarningArea == 0)
        {
            MessageDisplayManager.Instance.DisplayMessage(MiscTexts.levelEndZoneWarning, MessageStyle.Warning, 0.25f,2f);
        }
        collidersInWarningArea++;
    }

    protected override void VehicleExitedTrigger(Collider collider)
    {
        collidersInWarningArea--;
        
    }
}
