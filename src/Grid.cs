using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Grid : MonoBehaviour
{
    /// <summary>
    /// Added to the grid's z so elements sit slightly in front of the grid surface.
    /// </summary>
    public float depthElementOffset = -0.1f;
    public Vector2 elementMargin;


    private List<GameObject> boundElements = new List<GameObject>();

    private Bounds gridMaxBounds = new Bounds(Vector3.zero, Vector3.zero);

    public Bounds GridBounds
    {
        get
        {
            return gridMaxBounds;
        }
        set
        {
            // Copies only the centre and size, then rebuilds the slots; existing elements are not
            // moved.
            gridMaxBounds = new Bounds(value.center, value.size);
            CalculateGridSlots();
        }
    }

    public Vector2 Size
    {
        get
        {
            return new Vector2(gridMaxBounds.size.x, gridMaxBounds.size.y);
        }
        set
        {
            // Centres the bounds on the current transform, discarding any centre set through
            // GridBounds.
            gridMaxBounds = new Bounds(
                transform.position,
                new Vector3(value.x, value.y, 0));
            CalculateGridSlots();
        }
    }

    private Vector3[,] gridSlots;

    private Bounds currentBounds;

    private Vector3 lastPosition;

    private Bounds gridCellSize;

    public Bounds GridCellSize
    {
        get
        {
            return gridCellSize;
        }
        set
        {
            gridCellSize = value;
            CalculateGridSlots();
        }
    }

    public int GridCapacity
    {
        get
        {
            if (gridSlots != null)
                return gridSlots.Length;
            else
                return 0;
        }
    }

    public List<GameObject> Elements
    {
        get { return boundElements; }
    }


	// Update is called once per frame
	void Update ()
    {
        //While in edit-mode, if the bounds themselves are altered, reposition and re-elememt the elements
        if (lastPosition != transform.position)
        {
            lastPosition = transform.position;
            // Re-centres the bounds on the moved transform; slots are rebuilt but elements already
            // added keep their old positions.
            gridMaxBounds = new Bounds(
                transform.position,
                new Vector3(Size.x, Size.y, 0));
            CalculateGridSlots();
        }
	}

    void OnDrawGizmosSelected()
    {
        // Skips drawing until bounds are assigned; zero-size bounds at the origin count as
        // unassigned.
        if (gridMaxBounds != default(Bounds))
        {
            ParkingGame.Util.DrawBounds(gridMaxBounds, Color.yellow);
        }
        if (gridSlots != null)
        {
            for (int y = 0; y < gridSlots.GetLength(1); ++y)
            {
                for (int x = 0; x < gridSlots.GetLength(0); ++x)
                {
                    ParkingGame.Util.DrawBounds(new Bounds(
                        new Vector3(gridSlots[x, y].x, gridSlots[x, y].y, gridSlots[x, y].z),
                        gridCellSize.size), Color.blue);
                }
            }
        }
    }

    //capacity = total width / cell width * total height / cell height
    public static int CalculateGridCapacity(Vector2 gridSize, Vector2 margin, Vector2 elementSize)
    {
        // Example: grid 10x6, element 2x2, margin 1x1 gives a 3x3 cell and 3*2 = 6 slots. A zero
        // cell size divides by zero.
        var cellSize = elementSize + margin;
        
        return (int)(gridSize.x / cellSize[0]) * (int)(gridSize.y / cellSize[1]);
    }

    private void CalculateGridSlots()
    {
        // Without a cell size the division below would be by zero, so slots stay as they were.
        if (GridCellSize == default(Bounds))
        {
            return;
        }
        var cellSize = CalculateCellSize(elementMargin);
        //Calculate the amount of cells in the grid, none of them can fit outside of it
        int[] numberOfElements = {
            (int)(gridMaxBounds.size.x / cellSize[0]),
            (int)(gridMaxBounds.size.y / cellSize[1])
        };

        //Figure out how much additional space is around the elements. Spread this out between all cells
        //SO that we don't have uneven spacing at the right most columns / bottom rows
        var additionalSpaceAroundElements = new Vector2(
            (gridMaxBounds.size[0] - numberOfElements[0] * cellSize[0]) / numberOfElements[0],
            (gridMaxBounds.size[1] - numberOfElements[1] * cellSize[1]) / numberOfElements[1]);

        //Recalculate the cell inlcuding the additional space. This will be the dist between each cell elements
        cellSize = CalculateCellSize(elementMargin + additionalSpaceAroundElements);

        // Slots fill from the top-left cell centre, stepping right along columns and down along
        // rows.
        Vector3 firstSlot = new Vector3(gridMaxBounds.min.x + cellSize[0] / 2, 
            gridMaxBounds.max.y - cellSize[1] / 2, 
            gridMaxBounds.center.z + depthElementOffset);

		// When the grid is narrower or shorter than one cell, a dimension is zero and the
		// extra-space division above becomes size/0, giving infinite cell sizes (NaN only when
		// the size is 0).
		gridSlots = new Vector3[numberOfElements[0], numberOfElements[1]];

        for (int row = 0; row < gridSlots.GetLength(1); ++row)
        {
            for (int col = 0; col < gridSlots.GetLength(0); ++col)
            {
                gridSlots[col, row] = firstSlot + new Vector3(cellSize[0] * col, -cellSize[1] * row);
            }
        }
    }

    private Vector2 CalculateCellSize(Vector2 margin)
    {
        return new Vector2(GridCellSize.size.x + margin.x, GridCellSize.size.y + margin.y);
    }

    public bool AddElement(GameObject boundsObject)
    {
        // Elements past capacity are only logged, not added, yet the method still returns true.
        if (GridCapacity > boundElements.Count)
        {
            boundElements.Add(boundsObject);
            // Position is set after parenting, in world space, so the parent's transform does not
            // shift it.
            boundsObject.transform.parent = transform;
            var gridPosition = GetGridCoordinates(boundElements.Count - 1);
            boundsObject.transform.position = gridSlots[gridPosition[0], gridPosition[1]] +
                boundsObject.GetComponent<BoundsObject>().TransformOffset;
        }
        else
        {
            Debug.Log(name + " ?????? OVER CAPACITY");
        }
        return true;
    }

    /// <summary>
    /// Only forgets the list; the objects stay parented under the grid and in place.
    /// </summary>
    public void Clear()
    {
        boundElements.Clear();
    }
    
    //Get row and column based off index
    private int[] GetGridCoordinates(int elementId)
    {
        //The row is how many rows of of cells can fit into the index.
        int row = elementId / gridSlots.GetLength(0);
        //We remove any full rows from the index to get to the column
        int col = elementId - (row * gridSlots.GetLength(0));
        // Column first, matching the [col,row] order of gridSlots. Example: 4 columns, index 6
        // gives column 2, row 1.
        return new int[] { col, row };
    }
}
