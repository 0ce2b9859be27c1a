/*
 * Base class for trigger volumes that react to vehicles. Enter and exit events from colliders on
 * the Vehicle layer go to the subclass's abstract handlers, and a GameManager restart calls
 * ResetTriggerState. If GameManager does not exist yet at Awake, the restart hook is attached when
 * its InstanceInit event fires.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public abstract class VehicleActionTrigger : MonoBehaviour {
	private int vehicleLayer;

	void Awake() {
		this.vehicleLayer = LayerMask.NameToLayer("Vehicle");

		if(ParkingGame.Gameplay.GameManager.Instance == null)
		{
            ParkingGame.Gameplay.GameManager.InstanceInit += HandleInstanceInit;
		}
		else
		{
			this.AttachEventHandlers();
		}
	}

	void OnDestroy() {
		ParkingGame.Gameplay.GameManager.InstanceInit -= HandleInstanceInit;
		this.DetachEventHandlers();
	}

	protected virtual void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.layer == vehicleLayer) {
			this.VehicleEnteredTrigger(collider);
		}
	}

	protected virtual void OnTriggerExit(Collider collider) {
		if (collider.gameObject.layer == vehicleLayer) {
			this.VehicleExitedTrigger(collider);
		}
	}

    private void AttachEventHandlers() {
        ParkingGame.Gameplay.GameManager.Instance.GameRestart += HandleGameRestart;
    }

    private void DetachEventHandlers() {
		if(ParkingGame.Gameplay.GameManager.Instance != null)
		{
			ParkingGame.Gameplay.GameManager.Instance.GameRestart -= HandleGameRestart;
		}
    }

	protected abstract void ResetTriggerState();

	protected abstract void VehicleEnteredTrigger(Collider collider);

    protected abstract void VehicleExitedTrigger(Collider collider);

	private void HandleInstanceInit()
	{
        ParkingGame.Gameplay.GameManager.InstanceInit -= HandleInstanceInit;
        this.AttachEventHandlers();
	}

	private void HandleGameRestart()
	{
		// Unity's overloaded comparison makes this equal null once the component is destroyed, so
		// a handler still subscribed after destruction does nothing.
		if ( this != null ) {
            this.ResetTriggerState();
        }
	}
}
