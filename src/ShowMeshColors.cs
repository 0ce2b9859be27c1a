using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class ShowMeshColors : MonoBehaviour 
{

	public Color[] cols;
	Mesh mesh;

	// Use this for initialization
	void Start () 
	{
		mesh = GetComponent<MeshFilter>().sharedMesh;
		cols = mesh.colors;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Runs in edit mode too. Edits to cols go to the shared mesh each frame and so reach every
		// object using that mesh.
		mesh.colors = cols;
	}
}
