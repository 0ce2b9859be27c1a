/*
 * Splits a flat set of child objects into pages of grids for a list manager. CreateListElements
 * gathers and sorts the elements, then repeatedly creates a grid sized to the list's visible area
 * and fills it up to that grid's capacity. Each grid is then wrapped in a list element added to
 * the base class's elements list. Every created grid is also kept in grids, which ClearList
 * empties before the base clearing runs.
 */
using UnityEngine;
using System.Collections.Generic;
using BoundsObjectPMGUI = BoundsObject;
using ListElementPMGUI = ListElement;

public class GridListManagerPMGUI : ListManagerPMGUI
{
    public Vector2 elementMargin;
    public GameObject[] listElementsTmp;

    /// <summary>
    /// Override this method to make your own list with elements.
    /// </summary>
    protected virtual GameObject[] CreateElementsForList ()
    {
        List<GameObject> elements = new List<GameObject>();
        foreach(Transform t in transform)
        {
            elements.Add(t.gameObject);
        }
        // Sorts by name with string comparison, so "item10" comes before "item2" regardless of
        // hierarchy order.
        elements.Sort((x, y) => x.name.CompareTo(y.name));
        return elements.ToArray();
    }

    protected virtual Bounds GetBounds ()
    {
        BoundsObjectPMGUI boundsObject = GetComponentInChildren<BoundsObjectPMGUI>();
        if(boundsObject != null)
        {
            return boundsObject.Bounds;
        }
        else
        {
            // Without a bounds object in the children, an empty zero-size Bounds is used as the
            // cell size.
            return new Bounds();
        }
    }

    protected virtual Vector2 GetGridSize ()
    {
        return list.VisibleArea;
    }

    protected override void CreateListElements ()
    {
        listElementsTmp = CreateElementsForList();

        if(listElementsTmp == null)
        {
            return;
        }

        Bounds gridCellSize = GetBounds();
        int gridCount = 1;
        // i advances only inside the inner loop, so each outer pass makes one grid holding the
        // next GridCapacity elements; e.g. 10 elements with capacity 4 give grid1, grid2 and grid3
        // holding 4, 4 and 2.
        for(int i = 0; i < listElementsTmp.Length; )
        {
            GridPMGUI newGrid = CreateGrid(GetGridSize(), gridCellSize, "grid" + gridCount);
            // A zero capacity would never advance i, so the loop stops here instead of creating
            // grids forever.
            if(newGrid.GridCapacity == 0)
            {
                Debug.LogWarning("List size too small, set it bigger");
                break;
            }
            gridCount++;

            for(int j = 0; j < newGrid.GridCapacity; j++)
            {
                if(i >= listElementsTmp.Length)
                {
                    break;
                }

                newGrid.AddElement(listElementsTmp[i]);
                i++;
            }
            // Each filled grid becomes one page element of the list.
            elements.Add(newGrid.gameObject.AddComponent<ListElementPMGUI>());
        }
    }

    protected override void ClearList ()
    {
        grids.Clear();
        base.ClearList();
    }

    protected List<GridPMGUI> grids = new List<GridPMGUI>();

    protected GridPMGUI CreateGrid (Vector2 size, Bounds cellSize, string name)
    {
        GameObject go = new GameObject(name);
        // Every grid is parented to this object and placed at its local origin.
        go.transform.parent = gameObject.transform;
        go.transform.localPosition = Vector3.zero;
        GridPMGUI gridPMGUI = go.AddComponent <GridPMGUI>();
        gridPMGUI.elementMargin = elementMargin;
        gridPMGUI.Size = size;
        gridPMGUI.GridCellSize = cellSize;

        grids.Add(gridPMGUI);

        return gridPMGUI;
    }
}
