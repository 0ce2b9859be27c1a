// Stand-in for the ex2D sprite plugin: a plane keeps its size, offset and render camera; its mesh holds only its outline quad, and nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class exPlane : MonoBehaviour
{
	public float width;
	public float height;
	public Vector2 offset;
	public Camera renderCamera;

	public MeshFilter meshFilter
	{
		get
		{
			return GetComponent<MeshFilter>();
		}
	}

	/// <summary>
	/// The mesh of this plane, created on first use.
	/// </summary>
	protected Mesh PlaneMesh()
	{
		MeshFilter filter = meshFilter;
		if (filter == null)
		{
			return null;
		}
		if (filter.sharedMesh == null)
		{
			filter.sharedMesh = new Mesh();
		}
		return filter.sharedMesh;
	}

	/// <summary>
	/// Writes a quad covering rect (in local units) into mesh.
	/// </summary>
	protected static void BuildQuad(Mesh mesh, Rect rect)
	{
		if (mesh == null)
		{
			return;
		}
		mesh.Clear();
		mesh.vertices = new Vector3[]
		{
			new Vector3(rect.xMin, rect.yMin, 0f),
			new Vector3(rect.xMin, rect.yMax, 0f),
			new Vector3(rect.xMax, rect.yMax, 0f),
			new Vector3(rect.xMax, rect.yMin, 0f)
		};
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateBounds();
	}
}
