/*
 * On Start, sizes the grid cells from the bounds of the first BoundsObject child by name, and
 * sizes the whole grid from this object's box collider. Every active child is then added to the
 * grid.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Grid))]
[RequireComponent(typeof(BoxCollider))]
public class PlaceChildrenOnGrid : MonoBehaviour
{
    private Grid grid;
    
    private void Start()
    {
        grid = this.GetComponent<Grid>();
        BoundsObject[] children = GetComponentsInChildren<BoundsObject>().OrderBy(x => x.name).ToArray();

        if(children.Length > 0)
        {
            grid.GridCellSize = children[0].Bounds;
        }

        grid.Size = this.GetComponent<BoxCollider>().size;

		foreach (BoundsObject child in children)
		{
			if (child.gameObject.activeInHierarchy)
				grid.AddElement(child.gameObject);
		}
    }
}
