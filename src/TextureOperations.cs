/*
 * Builds a quad mesh for an atlas graphic and offers UV helpers and mesh-dump logging.
 * CreateMeshOfType fills the mesh for a GraphicsComponent, CreateMeshFilterOfType places it on a
 * new GameObject named after the type, and TilingToAtlasElementOfType gives that type's tiling.
 * The first instance to run Start is kept in the static field.
 */
using UnityEngine;

public class TextureOperations : MonoBehaviour {

	public enum GraphicsComponent {SmallBanner};

	public static TextureOperations instance;

	public Transform actPrefab;

	public int elementsInLine;

	// Use this for initialization
	void Start () {
	
		if (instance == null)
		{
			instance = this;
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Initialize(int elementsCount)
	{
		
	}

	/// <summary>
	/// Changes the passed array in place and returns that same array. Example: (0.5,0.5) with
	/// offset (0.25,0) becomes (0.75,0.5).
	/// </summary>
	public static Vector2[] MoveUvByOffset(Vector2[] actUv, Vector2 uvOffset)
	{
		for (int i = 0; i < actUv.Length; i++)
		{
			actUv[i] = actUv[i] + uvOffset;
		}
		return actUv;
	}

	/// <summary>
	/// Scales about the UV origin in place: (0.5,1) by 0.5 becomes (0.25,0.5).
	/// </summary>
	public Vector2[] ScaleUv(Vector2[] actUv, float scale)
	{
		for (int i = 0; i < actUv.Length; i++)
		{
			actUv[i] = actUv[i] * scale;
		}
		return actUv;
	}

	/// <summary>
	/// Any type other than SmallBanner yields Vector2.zero.
	/// </summary>
	public static Vector2 TilingToAtlasElementOfType(GraphicsComponent type)
	{
		Vector2 tilingVector = new Vector2();

		if (type == GraphicsComponent.SmallBanner)
		{
			// The y tiling is 0.325, which does not match the 0.625 height of the SmallBanner quad
			// (y 0.375 to 1); this value is kept as given.
			tilingVector = new Vector2(1, 0.325F);
			Debug.Log("TILING VECTOR: "+tilingVector.ToString());
		}

		return tilingVector;
	}

	public MeshFilter CreateMeshFilterOfType(GraphicsComponent type)
	{
		MeshFilter actMeshFilter = new GameObject(type.ToString()).AddComponent<MeshFilter>();

		actMeshFilter.mesh = CreateMeshOfType(type);

		return actMeshFilter;
	}

	public static Mesh CreateMeshOfType(GraphicsComponent type)
	{
		// Returned empty for any type other than SmallBanner.
		Mesh actMesh = new Mesh();

		if (type == GraphicsComponent.SmallBanner)
		{

			// The quad spans x 0 to 1 and y 0.375 to 1. Its triangles 0,1,2 and 2,3,0 wind
			// clockwise seen from negative z, the side Unity draws as front for a camera looking
			// along +z.
			Vector3[] verticles = new Vector3[4];
			verticles[0] = new Vector3(0,1,0);
			verticles[1] = new Vector3(1,1,0);
			verticles[2] = new Vector3(1,0.375F,0);
			verticles[3] = new Vector3(0,0.375F,0);

			Vector2[] uvsV = new Vector2[4];
			for (int i = 0; i < uvsV.Length; i++)
			{
				// Each UV copies its vertex's x and y, so the texture's 0..1 square maps onto the
				// quad unscaled; uv2 reuses the same values.
				uvsV[i] = new Vector2(verticles[i].x, verticles[i].y);
			}

			actMesh.vertices = verticles;
			actMesh.uv = uvsV;
			actMesh.uv2 = uvsV;
			actMesh.triangles = new int[]{0,1,2,2,3,0};
		}

		return actMesh;

	}

	public void DebugMeshVerticles(Mesh debugMesh)
	{
		Debug.Log("Mesh: "+debugMesh.name+ " verticles:");
		for (int i = 0; i < debugMesh.vertices.Length; i++)
		{
			Debug.Log(debugMesh.vertices[i].ToString());
		}
		Debug.Log(" --- --- --- ");
	}

	public void DebugMeshTriangles(Mesh debugMesh)
	{
		Debug.Log("Mesh: "+debugMesh.name+ " triangles:");
		for (int i = 0; i < debugMesh.triangles.Length; i++)
		{
			Debug.Log(debugMesh.triangles[i].ToString());
		}
		Debug.Log(" --- --- --- ");
	}

	public void DebugMeshUv(Mesh debugMesh)
	{
		Debug.Log("UVUVUVUVUVUUVUV");
		Debug.Log("uv:");
		foreach (Vector2 uv in debugMesh.uv)
		{
			Debug.Log(uv.ToString());
		}
		Debug.Log("uv1:");
		foreach (Vector2 uv in debugMesh.uv2)
		{
			Debug.Log(uv.ToString());
		}
		Debug.Log("uv2:");
		foreach (Vector2 uv in debugMesh.uv2)
		{
			Debug.Log(uv.ToString());
		}
	}

}
