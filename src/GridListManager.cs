/*
 * Lays out a list's elements as pages of grids. Child objects are collected sorted by name and
 * poured into successive Grid objects, each sized to the list's visible area, with the cell size
 * taken from a BoundsObject found in the children. Each filled grid receives a BoundsObject
 * combining its elements' bounds, plus a ListElement, and that ListElement is what joins the list.
 * Grid objects are kept in grids and reused across rebuilds. ClearList empties and hides them, and
 * CreateGrid reactivates the one at the requested index.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridListManager : ListManager
{
    public Vector2 elementMargin;
    protected List<Grid> grids = new List<Grid>();
    protected GameObject[] listElementsTmp;

    /// <summary>
    /// Collects the child GameObjects, sorted by name, to build the list from.
    /// </summary>
    protected virtual GameObject[] CreateElementsForList()
    {
        List<GameObject> listElements = new List<GameObject>();

        foreach (Transform t in transform)
        {
            listElements.Add(t.gameObject);
        }

        // string.CompareTo compares text, not numbers, so "item10" sorts before "item2".
        listElements.Sort((x, y) => x.name.CompareTo(y.name));

        return listElements.ToArray();
    }

    /// <summary>
    /// Get box according to which we render single element size.
    /// </summary>
    protected virtual Bounds GetBounds()
    {
        // The search includes this object itself. With no BoundsObject found, cells get a
        // zero-size Bounds.
        BoundsObject boundsObject = GetComponentInChildren<BoundsObject>();
        if (boundsObject != null)
        {
            return boundsObject.Bounds;
        }
        else
        {
            return new Bounds();
        }
    }

    protected virtual Vector2 GetGridSize()
    {
        return list.VisibleArea;
    }

    protected override void CreateListElements()
    {
        listElementsTmp = CreateElementsForList();
        
        if(listElementsTmp == null)
        {
            return;
        }
        
        Bounds gridCellSize = GetBounds();
        
        int gridIndex = 1;

        // i advances only in the inner loop, so each pass fills one grid with up to GridCapacity
        // elements. For example, 10 elements with capacity 4 give grids of 4, 4 and 2.
        for (int i = 0; i < listElementsTmp.Length;)
        {
            // gridIndex is 1-based in the name but passed 0-based for the reuse lookup.
            Grid grid = CreateGrid(GetGridSize(), gridCellSize, "grid" + gridIndex, gridIndex - 1);
            // At zero capacity i would never advance, so the loop stops here instead of spinning
            // forever.
            if (grid.GridCapacity == 0)
            {
                Debug.LogWarning("List size too small, set it bigger");
                break; // Bail out
            }

            gridIndex++;
            List<BoundsObject> boundsObjects = new List<BoundsObject>();
            for (int j = 0; j < grid.GridCapacity; j++)
            {
                if(i >= listElementsTmp.Length)
                {
                    break;
                }
                
                grid.AddElement(listElementsTmp[i]);
                BoundsObject combinedBoundsObject = listElementsTmp[i].GetComponentInChildren<BoundsObject>();
                if (combinedBoundsObject != null)
                {
                    boundsObjects.Add(combinedBoundsObject);
                }
                i++;
            }

            BoundsObject gridBoundsObject = grid.gameObject.GetComponent<BoundsObject>();
            if (gridBoundsObject == null)
            {
                gridBoundsObject = grid.gameObject.AddComponent<BoundsObject>();
            }
            gridBoundsObject.boundsMode = BoundsObject.BoundsCalculation.BoundsObjects;
            gridBoundsObject.boundsObjects = boundsObjects.ToArray();

            ListElement listElement = grid.gameObject.GetComponent<ListElement>();
            if (listElement == null)
            {
                listElement = grid.gameObject.AddComponent<ListElement>();
            }

            listElement.boundsObject = gridBoundsObject;
            elements.Add(listElement);
        }
    }

    protected override void ClearList()
    {
        for (int i = 0; i < grids.Count; i++)
        {
            grids[i].Clear();
            grids[i].gameObject.SetActive(false);
        }

        base.ClearList();
    }

    protected Grid CreateGrid(Vector2 size,
        Bounds cellSize, string name, int gridIndex)
    {
        GameObject gridGameObject;

        Grid grid;
        // Grids must be requested in index order. A new one is created only when the index equals
        // the current count; otherwise the stored grid is reused and reactivated.
        if (grids.Count == gridIndex)
        {
            gridGameObject = new GameObject(name);
            grid = gridGameObject.AddComponent<Grid>();
            grids.Add(grid);
        }
        else
        {
            grid = grids[gridIndex];
            gridGameObject = grid.gameObject;
            gridGameObject.SetActive(true);
        }

        gridGameObject.transform.parent = transform;
        gridGameObject.transform.localPosition = Vector3.zero;
        grid.elementMargin = elementMargin;
        grid.Size = size;
        grid.GridCellSize = cellSize;
        return grid;
    }
}
