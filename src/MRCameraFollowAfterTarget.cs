/*
 * Keeps this object above a vehicle on the horizontal plane, copying the target's x and z each
 * frame while holding its own height. It subscribes to the game manager's vehicle-loaded and
 * restart events, first waiting for the manager's init event if no instance exists yet. Loading a
 * vehicle snaps to it and starts following, and a restart stops following until the next load.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class MRCameraFollowAfterTarget : MonoBehaviour
{
    private bool canFollow = false;
    private Transform thisTransform;
    private Vector3 followPosition = Vector3.zero;

    public Transform target;

    private void Start()
    {
        thisTransform = this.transform;

        if(GameManager.Instance == null)
        {
            // The handler unsubscribes itself once the manager appears, so it runs once.
            GameManager.InstanceInit += HandleInstanceInit;
        }
        else
        {
            HandleInstanceInit();
        }
    }

    private void OnDestroy()
    {
        GameManager.InstanceInit -= HandleInstanceInit;

        if(GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            GameManager.Instance.GameRestart -= HandleGameRestart;
        }
    }

    /// <summary>
    /// Runs after all Update calls, so it sees the target's latest position this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (canFollow && target != null)
        {
            // y is left at the height captured when the vehicle loaded.
            followPosition.x = target.position.x;
            followPosition.z = target.position.z;
            thisTransform.position = followPosition;
        }
    }

    private void HandleInstanceInit()
    {  
        GameManager.InstanceInit -= HandleInstanceInit;

        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        GameManager.Instance.GameRestart += HandleGameRestart;
    }

    private void HandleGameRestart()
    {
        canFollow = false;
    }

    private void HandleVehicleLoaded()
    {
        target = GameManager.Instance.Vehicle.transform;

        if(target != null)
        {
            followPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
        }

        thisTransform.position = followPosition;

        canFollow = true;
    }
}
