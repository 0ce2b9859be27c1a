using UnityEngine;
using System.Collections.Generic;
using BoundsObjectPMGUI = BoundsObject;

[ExecuteInEditMode]
public class GridPMGUI : MonoBehaviour
{
public Vector2 elementMargin = new Vector2();
public float depthElementOffset = -0.1f;

private Vector3[,] gridSlots = null;
private List<GameObject> boundElements = new List<GameObject>();
private Bounds gridMaxBounds = new Bounds(Vector3.zero, Vector3.zero);
private Bounds currentBounds;
private Vector3 lastPosition;
private Bounds gridCellSize = new Bounds();

public Vector2 Size{ 
get{ return new Vector2 (gridMaxBounds.size.x, gridMaxBounds.size.y); }
set{ gridMaxBounds = new Bounds(transform.position, new Vector3(value.x, value.y, 0.0f)); CalculateGridSlots(); }
}

public Bounds GridCellSize{ 
get{ return gridCellSize; }
set{ gridCellSize = value; CalculateGridSlots(); } 
}

public int GridCapacity{
	get{ if(gridSlots != null) return gridSlots.Length; else return 0; }
}

public List<GameObject> Elements
{
	get{ return boundElements; }
}

void Update () { 
	// Slots are world positions, so moving the grid means recomputing them.
	if(lastPosition != transform.position) { 
		lastPosition = transform.position; 
		gridMaxBounds = new Bounds(transform.position, new Vector3(Size.x, Size.y, 0.0f)); 
		CalculateGridSlots();
	}

}

void CalculateGridSlots(){

	// A default Bounds means no cell size is set yet, so there is nothing to lay out.
	if(GridCellSize == new Bounds())
		return;
    
	float[] cellWithMargins = CalculateCellSize(elementMargin);

	//First step is getting initial info and figuring out how many items we can fit in the given bounds

	int[] initialGridCapacity = new int[2];
	// Whole cells per axis, e.g. width 10 with cell plus margin 3 gives 3 columns.
	initialGridCapacity[0] = (int)(gridMaxBounds.size.x / cellWithMargins[0]);
    initialGridCapacity[1] = (int)(gridMaxBounds.size.y / cellWithMargins[1]);

	//We now run the calculation again with added margins such that they fill the entire bounding box
	Vector2 calculatedMargins = new Vector2( (gridMaxBounds.size[0] - initialGridCapacity[0] * cellWithMargins[0] ) / initialGridCapacity[0],
		 (gridMaxBounds.size[1] - initialGridCapacity[1] * cellWithMargins[1] ) / initialGridCapacity[1] );
    
	// Leftover space is shared per cell: (10 - 3*3)/3 ≈ 0.33, so 3 cells of 3.33 span 10 exactly.
	cellWithMargins = CalculateCellSize(elementMargin + calculatedMargins);


    
	// Slots are cell centres, starting top-left and running right, then down.
	float initX = gridMaxBounds.min.x + cellWithMargins[0] / 2;
	float initY = gridMaxBounds.max.y - cellWithMargins[1] / 2;
	Vector3 startPosition = new Vector3(initX, initY, gridMaxBounds.center.z + depthElementOffset);
    
	// Sized from the first count, so the spread margins never change capacity.
	gridSlots = new Vector3[initialGridCapacity[0], initialGridCapacity[1]];

	for(int i = 0; i < gridSlots.GetLength(1); i++)
		for(int j = 0; j < gridSlots.GetLength(0); j++)
			gridSlots[j, i] = startPosition + new Vector3(cellWithMargins[0] * j, -cellWithMargins[1] * i);
}

float[] CalculateCellSize(Vector2 margin){

	float[] cellWithMargins = new float[2];
	cellWithMargins[0] = GridCellSize.size.x + margin.x;
	cellWithMargins[1] = GridCellSize.size.y + margin.y;

	return cellWithMargins;
}

public bool AddElement(GameObject boundsObject){

	// Elements past capacity are not added or placed.
	if(GridCapacity > boundElements.Count)
	{
		boundElements.Add(boundsObject);

		boundsObject.transform.parent = transform;
		
		int[] gridCoordinates = GetGridCoordinates(boundElements.Count - 1);

		//We set the gameobject position calculating it with the position, the offset of the bounding box default
		//position the generated offset on the grid and the transform offset defined by a custom Object Bounds

		boundsObject.transform.position = gridSlots[gridCoordinates[0], gridCoordinates[1]] + boundsObject.GetComponent<BoundsObjectPMGUI>().TransformOffset;
	}
	
	return true;
}

private int[] GetGridCoordinates(int elementId){
	// Filled row by row: with 3 columns, element 4 lands at column 1, row 1.
	int row = elementId / gridSlots.GetLength(0);
	int xPos = elementId - row * gridSlots.GetLength(0);

	return new int[2] {xPos, row};
}
}
