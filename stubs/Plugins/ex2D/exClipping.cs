// Stand-in for the ex2D sprite plugin: a clipping area keeps its size, offset and the planes added to it; clips nothing, as nothing is drawn.
using System.Collections.Generic;

public class exClipping : exPlane
{
	List<exPlane> planes = new List<exPlane>();

	public void AddPlane(exPlane plane)
	{
		if (plane != null && !planes.Contains(plane))
		{
			planes.Add(plane);
		}
	}
}
