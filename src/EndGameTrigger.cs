/*
 * Ends the run when a vehicle enters an end area during a started game, handing control to the
 * game manager's crash handling after a delay. A static flag shared by all instances lets only the
 * first area entered start that process. The flag is cleared on reset, on destroy, or when the
 * state recorder starts rewinding, so a rewound run can end again.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame;

public class EndGameTrigger : VehicleActionTrigger
{
    public float waitTimeBeforeGameEnd = 2.5f;
    private static bool anyZoneEntered;
    private bool wasAreaEntered;
    private int collidersInArea;

    protected void OnDestroy()
    {
        if (GameStateRecorder.Instance != null)
        {
            GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
        }
        anyZoneEntered = false;
    }

    protected override void ResetTriggerState()
    {
        StopAllCoroutines();
        if (wasAreaEntered)
        {
            wasAreaEntered = false;
            anyZoneEntered = false;
        }
        collidersInArea = 0;
    }

    protected override void VehicleEnteredTrigger(Collider collider)
    {
        Debug.Log("clash11111");
        // anyZoneEntered blocks the other end areas, while wasAreaEntered makes sure the shared
        // flag is cleared only by the instance that set it.
        if (GameManager.Instance.IsGameStarted && !wasAreaEntered && !anyZoneEntered)
        {
            wasAreaEntered = true;
            anyZoneEntered = true;

            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                // Subscribed only while recording, so that a rewind can undo the entry.
                GameStateRecorder.Instance.StateChanged += HandleStateChanged;
            }

            Debug.Log("222222222");
            GameManager.Instance.StartCrashHandlingProcess(CrashHandling.CrashContext.EndAreaCrash, waitTimeBeforeGameEnd);
        }

        // Counted for every entering collider, even when the end process is not started.
        collidersInArea++;
    }

    void HandleStateChanged(GameStateRecorder.RecorderState recorderState)
    {
        if (recorderState == GameStateRecorder.RecorderState.Rewinding)
        {
            GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
            if (wasAreaEntered)
            {
                wasAreaEntered = false;
                anyZoneEntered = false;
            }
        }
    }

    protected override void VehicleExitedTrigger(Collider collider)
    {
        collidersInArea--;
    }
}
