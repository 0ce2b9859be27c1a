/*
 * Adds the child BoundsObjects to a Grid in name order, or in an order read from a remote integer
 * array, once the application is initialized. The cell size comes from the first element and the
 * grid bounds from this object's own BoundsObject.
 */
using System.Linq;
using UnityEngine;

[RequireComponent (typeof(BoundsObject))]
[RequireComponent (typeof(Grid))]
public class PlaceChildrenReorderedOnGrid : MonoBehaviour
{
    public RemoteParamName remoteOrderKey = RemoteParamName.GAME_MODE_BUTTONS_ORDER;
	public BoundsObject boundsObject;
	Grid grid;

	void Start ()
	{
		grid = GetComponent<Grid>();
		boundsObject    = GetComponent<BoundsObject>();
		
		if (ApplicationInitialization.IsInitialized)
		{
			SetupGrid();
		} 
		else
		{
			ApplicationInitialization.InitializedEvent += HandleInitializedEvent;
		}
	}

	private void OnDestroy()
	{
		ApplicationInitialization.InitializedEvent -= HandleInitializedEvent;
	}

	private void HandleInitializedEvent()
	{
		// Unsubscribes first so that setup runs only once.
		ApplicationInitialization.InitializedEvent -= HandleInitializedEvent;
		SetupGrid();
	}

	void SetupGrid ()
	{
		var boundsObjects = GetComponentsInChildren<BoundsObject>()
		.Where (x => x != boundsObject)
		.OrderBy (x => x.name)
		.ToArray();
			
		var remoteOrder = PluginManagerUtil.GetRemoteParamIntArray(remoteOrderKey);
			
		if (remoteOrder != null) {
			// Entries are 1-based positions in the name-sorted list, and out-of-range and
			// duplicate entries are dropped; with three children, [3,0,1,3,2] becomes [3,1,2].
			remoteOrder = remoteOrder.Where (x => x > 0 && x <= boundsObjects.Length).Distinct().ToArray();
			// A partial order is ignored and the name order is kept.
			if (remoteOrder.Length == boundsObjects.Length) {
				var elements = new BoundsObject[boundsObjects.Length];
				for (int i = 0; i < boundsObjects.Length; ++i) {
					elements[i] = boundsObjects[remoteOrder[i] - 1];
				}
				boundsObjects = elements;
			}
		}
			
		if (boundsObjects.Length > 0)
		{
			grid.GridCellSize = boundsObjects[0].Bounds;
		}
			
		grid.GridBounds   = boundsObject.Bounds;
			
		foreach (var boundsObj in boundsObjects)
		{
			// Inactive children are skipped here but still count toward the remote order and the
			// cell size.
			if (boundsObj.gameObject.activeInHierarchy)
			{
				grid.AddElement(boundsObj.gameObject);
			}
		}
	}
}
