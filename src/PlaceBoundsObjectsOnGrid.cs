/*
 * On start, sets the required Grid's cell size from the first object's bounds and its area from
 * this component's bounds, then adds each active object; the area is drawn in blue while the
 * object is selected.
 */
using UnityEngine;

[RequireComponent(typeof(Grid))]
public class PlaceBoundsObjectsOnGrid : MonoBehaviour 
{
	public Bounds bounds;
	public BoundsObject[] boundsObjects;	
	Grid grid;	
	
	// Use this for initialization
	void Start () 
	{
		grid = GetComponent<Grid>();
		
		if (boundsObjects.Length == 0 || boundsObjects[0] == null)
			return;
		
		grid.GridCellSize = boundsObjects[0].Bounds;
		grid.Size = bounds.size;

        
		foreach (var item in boundsObjects)
		{
			if (item.gameObject.activeInHierarchy)
				grid.AddElement(item.gameObject);
		}
		
	}

	void OnDrawGizmosSelected()
	{
		ParkingGame.Util.DrawBounds(bounds, Color.blue);
	}
}
