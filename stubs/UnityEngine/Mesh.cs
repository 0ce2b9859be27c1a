// Stand-in for the Unity engine: meshes and mesh filters, holding vertex data and its bounds.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		Vector3[] normalArray = new Vector3[0];
		Vector2[] uvArray = new Vector2[0];
		Vector2[] uv2Array = new Vector2[0];
		Color[] colorArray = new Color[0];
		int[] triangleArray = new int[0];

		public Mesh() { }

		internal Mesh(Mesh source)
		{
			name = source.name;
			vertexArray = source.vertexArray;
			normalArray = source.normalArray;
			uvArray = source.uvArray;
			uv2Array = source.uv2Array;
			colorArray = source.colorArray;
			triangleArray = source.triangleArray;
			bounds = source.bounds;
		}

		public Bounds bounds { get; set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])vertexArray.Clone(); }
			set
			{
				vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } set { normalArray = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = Copy(value); } }
		public Vector2[] uv2 { get { return (Vector2[])uv2Array.Clone(); } set { uv2Array = Copy(value); } }
		public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = Copy(value); } }
		/// <summary>
		/// Assigning triangles leaves bounds unchanged in this stub; only assigning vertices
		/// recalculates them here, whereas Unity recalculates the bounding volume when a triangle
		/// array is assigned.
		/// </summary>
		public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = Copy(value); } }

		static T[] Copy<T>(T[] value) { return value == null ? new T[0] : (T[])value.Clone(); }

		public void Clear()
		{
			vertexArray = new Vector3[0];
			normalArray = new Vector3[0];
			uvArray = new Vector2[0];
			uv2Array = new Vector2[0];
			colorArray = new Color[0];
			triangleArray = new int[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (vertexArray.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(vertexArray[0], Vector3.zero);
			foreach (Vector3 v in vertexArray) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] result = new Vector3[vertexArray.Length];
			for (int i = 0; i + 2 < triangleArray.Length; i += 3)
			{
				int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
				Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
				result[a] += face;
				result[b] += face;
				result[c] += face;
			}
			for (int i = 0; i < result.Length; i++) result[i] = result[i].normalized;
			normalArray = result;
		}
	}

	public sealed class MeshFilter : Component
	{
		readonly Mesh[] ownInstance = new Mesh[1];

		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh();
				else if (sharedMesh != ownInstance[0]) sharedMesh = new Mesh(sharedMesh) { name = sharedMesh.name + " Instance" };
				ownInstance[0] = sharedMesh;
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				ownInstance[0] = value;
			}
		}
	}
}
