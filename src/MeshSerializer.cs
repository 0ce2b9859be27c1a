/*
 * Keeps a mesh's vertices, UVs, normals and triangles in hidden serialized fields so the geometry
 * is saved with the component, and rebuilds it on Awake, also in edit mode. Serialize copies from
 * the MeshFilter's shared mesh. Deserializer builds a new mesh from the stored arrays only when
 * the filter has no mesh.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class MeshSerializer : MonoBehaviour 
{
	[HideInInspector][SerializeField] private Vector3[] vertices;
	[HideInInspector][SerializeField] private Vector2[] uv;
	[HideInInspector][SerializeField] private Vector3[] normals;
	[HideInInspector][SerializeField] private int[] triangles;

	public void Serialize()
	{
		Mesh m = this.GetComponent<MeshFilter>().sharedMesh;

		vertices = m.vertices;
		uv = m.uv;
		normals = m.normals;
		triangles = m.triangles;
		Debug.LogError("Serialization Complete, decals meshes saved.");
	}

	void Awake()
	{
		Deserializer();
	}

	public void Deserializer()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if(mf.sharedMesh == null)
		{
			var mesh = new Mesh
			{
				vertices = vertices,
				uv = uv,
				normals = normals,
				triangles = triangles
			};
			
			mesh.RecalculateBounds();
			mf.sharedMesh = mesh;
		}
		
	}
}
