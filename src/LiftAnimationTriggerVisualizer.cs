/*
 * Sets up a waypoint marker for a lift trigger once the sibling VehicleVisualPlacementLift has its
 * vehicle placement, either immediately in Start or when its LoadedVisual event fires. In play
 * mode the marker prefab is instantiated from Resources and sized to the current vehicle's bounds.
 * The box collider is given the same footprint, and the marker is parented here in a disabled
 * state. SetActive then enables the marker at a given visibility and shows the vehicle placement.
 */
using UnityEngine;

public class LiftAnimationTriggerVisualizer : MonoBehaviour
{
	public string waypointVisualPath;

	private WaypointVisual waypointVisualInstance;

	private VehicleVisualPlacementLift visualPlacement;

	private GameObject truckPlacement;

	private GameObject vehiclePlacement;

	private void Start()
	{
		visualPlacement = base.transform.GetComponent<VehicleVisualPlacementLift>();
		if (visualPlacement.vehiclePlacement != null)
		{
			SetupVisual();
		}
		else
		{
			visualPlacement.LoadedVisual += InitVisuals;
		}
	}

	private void InitVisuals()
	{
		// Unsubscribes first, so setup runs only once per event subscription.
		visualPlacement.LoadedVisual -= InitVisuals;
		SetupVisual();
	}

	private GameObject GetTruckPlacement()
	{
		// Caches both placement objects on the first call. SetupVisual calls this before
		// SetActive, which needs vehiclePlacement.
		if (truckPlacement == null)
		{
			truckPlacement = base.transform.GetComponent<VehicleVisualPlacementLift>().cabOutline;
			vehiclePlacement = base.transform.GetComponent<VehicleVisualPlacementLift>().vehiclePlacement;
		}
		return truckPlacement;
	}

	public void SetActive(float visibility)
	{
		if (!waypointVisualInstance.Enabled)
		{
			waypointVisualInstance.Enabled = true;
		}
		waypointVisualInstance.Visibility = visibility;
		vehiclePlacement.SetActive(value: true);
	}

	protected void SetupVisual()
	{
		GetTruckPlacement();
		if (Application.isPlaying)
		{
			GameObject waypointVisualObject = Resources.Load(waypointVisualPath) as GameObject;
			waypointVisualObject = Object.Instantiate(waypointVisualObject);
			waypointVisualInstance = waypointVisualObject.GetComponent<WaypointVisual>();
			BoxCollider boxCollider = (BoxCollider)GetComponent<Collider>();
			Vector3 size = ParkingGame.Gameplay.GameManager.Instance.VehicleSize.totalBounds.size;
			waypointVisualInstance.Size = size;
			// The collider keeps its own height. Width and depth are divided by local scale
			// because BoxCollider size is in local units: a 4 m vehicle under a scale of 2 gives a
			// size of 2.
			size.y = boxCollider.size.y;
			size.x /= base.transform.localScale.x;
			size.z /= base.transform.localScale.z;
			boxCollider.size = size;
			waypointVisualInstance.Position = base.transform.position;
			waypointVisualInstance.transform.localRotation = base.transform.localRotation;
			waypointVisualInstance.Enabled = false;
			waypointVisualInstance.transform.parent = base.transform;
		}
		SetActive(0f);
	}
}
