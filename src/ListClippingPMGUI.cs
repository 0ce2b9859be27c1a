using System;
using UnityEngine;

[ExecuteInEditMode]
public class ListClippingPMGUI : MonoBehaviour 
{
	public Material[] elementMaterials;
	public SlideListPMGUI list;
	string shaderPropertyName = "_ClipRect";
	Vector4 lastVector;

	/// <summary>
	/// Errors from a missing list or material are swallowed each frame.
	/// </summary>
	void Update ()
	{
		try
		{
			Vector4 v = CalculateRect();
			// Pushes the clip rectangle to materials only when it changes, avoiding per-frame
			// writes.
			if (v != lastVector)
			{
				lastVector = v;
				for (int i = 0; i < elementMaterials.Length; i++)
				{
					elementMaterials[i].SetVector (shaderPropertyName, v);
				}
			}
		}
		catch(Exception) 
		{
		}
	}
	
	Vector4 CalculateRect()
	{
		Vector2 v = list.transform.position;
		float x = v.x;
		float y = v.y;
		// Packs list position in x,y and visible area size in z,w.
		return new Vector4(x, y, list.VisibleArea.x, list.VisibleArea.y);
	}
}
