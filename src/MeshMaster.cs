/*
 * Editor-time helper driven by OnDrawGizmos. It writes a fixed UV layout onto the object's mesh
 * once. When pixelPerfect is switched on, it scales the object so its texture relates to the
 * orthographic camera view through the reference resolution.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshMaster : MonoBehaviour {

	public Camera mainCamera;
	public Vector2 SizeForPixelPerfect = new Vector2(1024, 768);
	private bool isSetUVMapping = false;
	public bool pixelPerfect = false;
	private bool isSetPixelPerfect = false;

	void Start () {
	}



	private void SetMesh()
	{

		Mesh mesh = ((MeshFilter)gameObject.GetComponent("MeshFilter")).mesh;

		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = new Vector2[vertices.Length];
		Debug.Log("Vertcies Count="+vertices.Length);

		// Only the first six vertices (two triangles) get UVs, so extra vertices keep (0,0) and a
		// mesh with fewer than six vertices throws.
		uv[0] = new Vector2(1, 0);
		uv[1] = new Vector2(0, 0);
		uv[2] = new Vector2(0, 1);
		uv[3] = new Vector2(1, 0);
		uv[5] = new Vector2(1, 1);
		uv[4] = new Vector2(0, 1);

		mesh.uv = uv;

	}

	private void makePixelPerfect()
	{
		float textureWidthRatio = this.GetComponent<Renderer>().sharedMaterial.mainTexture.width / SizeForPixelPerfect.x;
		float textureHeightRatio = this.GetComponent<Renderer>().sharedMaterial.mainTexture.height / SizeForPixelPerfect.y;
		Vector3 scale = new Vector3();
		scale.z = 1;
		float sizeratio = SizeForPixelPerfect.x / SizeForPixelPerfect.y;
		// E.g. orthographic size 5, reference 1024x768 and a 512x384 texture give width and height
		// ratios of 0.5 and sizeratio 1.333, so x = 5*2*1.333*0.5 ≈ 6.67 and y = 5*2*0.5 = 5.
		scale.x = mainCamera.orthographicSize * 2 * sizeratio * textureWidthRatio;
		scale.y = mainCamera.orthographicSize * 2 * textureHeightRatio;
		this.transform.localScale = scale;
	}


	void OnDrawGizmos() {

		if(!isSetUVMapping)
		{
			SetMesh();
			isSetUVMapping = true;
		}

		// The flag records the last applied state, so scaling happens once per switch to true;
		// switching off leaves the current UVs and scale as they are.
		if(isSetPixelPerfect != pixelPerfect)
		{

			isSetPixelPerfect = pixelPerfect;
			if(pixelPerfect)
			{
				SetMesh();
				makePixelPerfect();

			}

		
		}


	}
}
