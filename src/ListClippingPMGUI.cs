/*
 * Runs in edit mode too. It pushes the list's position and visible-area size into every element
 * material as a _ClipRect vector, but only when that vector changes.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class ListClippingPMGUI : MonoBehaviour 
{
	public Material[] elementMaterials;
	public SlideListPMGUI list;
	string shaderPropertyName = "_ClipRect";
	Vector4 lastVector;

	void Update ()
	{
		try
		{
			Vector4 clipRect = CalculateRect();
			// Comparing with the last vector avoids resetting the property every frame; any error,
			// such as an unassigned list, is swallowed.
			if (clipRect != lastVector)
			{
				lastVector = clipRect;
				for (int i = 0; i < elementMaterials.Length; i++)
				{
					elementMaterials[i].SetVector (shaderPropertyName, clipRect);
				}
			}
		}
		catch(Exception) 
		{
		}
	}
	
	Vector4 CalculateRect()
	{
		Vector2 listPosition = list.transform.position;
		// x and y hold the list's world position, and z and w hold its visible-area width and
		// height.
		return new Vector4(listPosition.x, listPosition.y, list.VisibleArea.x, list.VisibleArea.y);
	}
}
