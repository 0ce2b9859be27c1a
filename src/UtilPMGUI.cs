/*
 * Static helpers for platform checks, ids and timestamps, geometry and debug drawing, mesh and
 * texture building, component lookup, colour strings, coroutine waits and collider copying. Most
 * methods are stateless and independent. The only shared state is the cached platform flag and the
 * separator character that both colour conversions use. CreateUniqueId builds on TimeStamp,
 * Sign(float) delegates to Sign(float, float), and CalculateObjectBounds(GameObject) feeds the
 * renderer-array overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PluginAgents;
using UnityEngine;
using Random = UnityEngine.Random;

public static class UtilPMGUI
{
    /// <summary>
    /// Control character 30 joins the r, g and b fields in ColorToString, and ColorFromString
    /// splits on the same character.
    /// </summary>
    public static char separator = (char)30;
	/// <summary>
	/// Cached result of IsInEditor, null until the first call computes it.
	/// </summary>
	static bool? isDesktopPlatform = null;
	
	
	public static bool IsInEditor()
	{
		// By De Morgan the test is true on the macOS or Windows editor and on the macOS or Windows
		// player, and false elsewhere; it is evaluated once and then reused.
		if (isDesktopPlatform == null)
			isDesktopPlatform = !((Application.platform != RuntimePlatform.OSXEditor) && (Application.platform != RuntimePlatform.WindowsEditor) && (Application.platform != RuntimePlatform.OSXPlayer)) || (Application.platform == RuntimePlatform.WindowsPlayer);
		return (bool)isDesktopPlatform;
	}
	
	public static int CreateUniqueId()
	{
		// Random.Range with int arguments excludes the upper bound, so 0 to 999999 is added to the
		// timestamp, and int addition wraps silently on overflow.
		return TimeStamp() + Random.Range(0, 1000000);
	}
	
	/// <summary>
	/// int.MaxValue milliseconds is about 24.8 days, so any count since 1970 exceeds it; the cast
	/// keeps only the low 32 bits and the result may be negative.
	/// </summary>
	public static int TimeStamp()
	{
		// Milliseconds since 1970, wrapped to the int range, with the epoch converted to local time.
		return (int)(long)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalMilliseconds;
	}
	
	/// <summary>
	/// Each axis is checked only when the rect's min is at most its max, so a negative width or
	/// height accepts any coordinate on that axis; edges count as inside (x range 0..10 accepts 10,
	/// rejects 10.1).
	/// </summary>
	public static bool Contains(Rect rect, Vector2 position)
	{
		if (rect.xMin <= rect.xMax && (position.x < rect.xMin || position.x > rect.xMax))
		{
			return false;
		}

		if (rect.yMin <= rect.yMax && (position.y < rect.yMin || position.y > rect.yMax))
		{
			return false;
		}

		return true;
	}
	
	public static float Sign(float value)
	{
		// Zero counts as positive here: Sign(0) returns 1.
		return Sign(value, 1f);
	}
	
	/// <summary>
	/// Only vertices, uv, colors and triangles are copied; normals, tangents, extra UV sets and
	/// submeshes are not, and vertices are set before triangles so the indices validate against the
	/// new vertex count.
	/// </summary>
	public static Mesh CreateMeshCopy(Mesh sourceMesh)
	{
		Mesh mesh = new Mesh();
		mesh.name = sourceMesh.name;
		mesh.Clear();
		mesh.vertices = sourceMesh.vertices;
		mesh.uv = sourceMesh.uv;
		mesh.colors = sourceMesh.colors;
		mesh.triangles = sourceMesh.triangles;
		return mesh;
	}
	
	public static bool IsScreenHD()
	{
		int minSide = Mathf.Min(Screen.width, Screen.height);
		int maxSide = Mathf.Max(Screen.width, Screen.height);
		// The check is orientation-independent and strict: 720x1280 counts as HD, 700x1280 does
		// not.
		return (minSide > 700 && maxSide > 1000);
    }
	
	public static void SetMeshColors(Mesh mesh, Color col)
	{
		// Unity requires one colour per vertex, so the array length follows the vertex count.
		Color[] colors = new Color[mesh.vertices.Length];
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			colors[i] = col;
		}
		
		mesh.colors = colors;
	}
	
	public static Vector3 TranslatePointerPosition(Camera camera, Vector3 pointer)
	{
		Vector3 winPos = Vector3.zero;
		winPos = camera.ScreenToWorldPoint(pointer);
		// ScreenToWorldPoint reads pointer.z as the distance from the camera; the resulting z is
		// then replaced by the camera's world z plus 1, whichever way the camera faces.
		winPos.z = camera.transform.position.z + 1.0f;
		return winPos;
	}

	/// <summary>
	/// Draws the four edges of the box's x-y outline at the centre depth plus one min-to-max
	/// diagonal through its full depth; with the default duration each line lasts one frame.
	/// </summary>
	public static void DrawBounds(Bounds bounds, Color col)
	{
		Debug.DrawLine(new Vector3(bounds.max.x, bounds.max.y, bounds.center.z), new Vector3(bounds.min.x, bounds.max.y, bounds.center.z), col);
		Debug.DrawLine(new Vector3(bounds.max.x, bounds.max.y, bounds.center.z), new Vector3(bounds.max.x, bounds.min.y, bounds.center.z), col);
		Debug.DrawLine(new Vector3(bounds.min.x, bounds.max.y, bounds.center.z), new Vector3(bounds.min.x, bounds.min.y, bounds.center.z), col);
		Debug.DrawLine(new Vector3(bounds.min.x, bounds.min.y, bounds.center.z), new Vector3(bounds.max.x, bounds.min.y, bounds.center.z), col);
		Debug.DrawLine(bounds.min, bounds.max, col);
	}
	
	/// <summary>
	/// Same outline as DrawBounds for a Rect on the plane z = depth, without the diagonal.
	/// </summary>
	public static void DrawRect(Rect rect, Color col, float depth)
	{
		Debug.DrawLine(new Vector3(rect.xMax, rect.yMax, depth), new Vector3(rect.xMin, rect.yMax, depth), col);
		Debug.DrawLine(new Vector3(rect.xMax, rect.yMax, depth), new Vector3(rect.xMax, rect.yMin, depth), col);
		Debug.DrawLine(new Vector3(rect.xMin, rect.yMax, depth), new Vector3(rect.xMin, rect.yMin, depth), col);		
		Debug.DrawLine(new Vector3(rect.xMin, rect.yMin, depth), new Vector3(rect.xMax, rect.yMin, depth), col);
	}
	
	/// <summary>
	/// Local values are reset, so the object takes its parent's origin, rotation and scale.
	/// </summary>
	public static void ResetTransform(Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Depth-first walk with an explicit stack instead of recursion; Transform enumeration lists
	/// inactive children too, so every descendant gets the layer.
	/// </summary>
	public static void MoveToLayer(Transform root, int layer)
	{
		Stack<Transform> stack = new Stack<Transform>();
		stack.Push(root);
		
		while (stack.Count != 0)
		{
			Transform t = stack.Pop();
			t.gameObject.layer = layer;
			
			foreach (Transform child in t)
			{
				stack.Push(child);
			}
		}
	}
	
	public static Color ColorFromString(string serial)
	{
		// Needs at least three fields; extras are ignored, alpha is always 1, and a short string
		// or a failed parse gives white. A null serial throws before the try. Both directions
		// format and parse floats with the current culture.
		var values = serial.Split(separator);
		if (values.Length > 2)
		{
			try
			{
				return new Color(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
			}
			catch
			{
			}
		}
		return Color.white;
	}
	
	public static string ColorToString(Color color)
	{
		// Alpha is dropped, so a round trip through ColorFromString comes back with alpha 1.
		return color.r.ToString() + separator + color.g.ToString() + separator + color.b.ToString();
	}
	
	/// <summary>
	/// Non-zero input gives exactly 1 or -1; NaN fails both comparisons and, like zero, returns
	/// defaultWhenZero.
	/// </summary>
	public static float Sign (float value, float defaultWhenZero)
	{
		if (value > 0f)
		{
			return 1f;
		}

		if (value < 0f)
		{
			return -1f;
		}

		return defaultWhenZero;
	}
	
	public static int BoolToInt(bool val)
	{
		return val ? 1 : 0;
	}
	
	public static bool IntToBool(int val)
	{
		// Any non-zero value, negative included, is true.
		return val != 0 ? true : false;
	}
	
	/// <summary>
	/// True allows all four orientations; false locks to LandscapeLeft and clears every autorotate
	/// flag.
	/// </summary>
	public static void SwitchAutorotationState(bool state)
	{
		if(state)
			Screen.orientation = ScreenOrientation.AutoRotation;
		else
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		
		Screen.autorotateToLandscapeLeft = state;
		Screen.autorotateToLandscapeRight = state;
		Screen.autorotateToPortrait = state;
        Screen.autorotateToPortraitUpsideDown = state;
    }

	public static T GetOrAddComponent <T>(GameObject gameObject) where T : Component
	{
		// Unity's overloaded == treats a destroyed component as null, so one is added in that case
		// as well.
		T c = gameObject.GetComponent<T>();
		if (c == null)
		{
			c = gameObject.AddComponent<T>();
		}
		return c;
	}
	
	public static bool HasComponentInChildren <T>(GameObject go) where T : Component
	{
		// This overload also checks go itself but skips inactive children.
		T c = go.GetComponentInChildren(typeof(T)) as T;
		return c != null;
	}
	
	/// <summary>
	/// GetComponentsInChildren already includes t's own components, so the one added first appears
	/// twice until Distinct removes the copy; inactive children are skipped.
	/// </summary>
	public static T[] GetComponentsInChildrenAndParent <T>(Transform t) where T : Component
	{
		List<T> list = new List<T>();
		var componentInParent = t.GetComponent<T>();
		if(componentInParent != null)
			list.Add(componentInParent);
		
		list.AddRange(t.GetComponentsInChildren<T>());
		
		return list.Distinct().ToArray();
	}

	/// <summary>
	/// Visits every child transform, active or not, and collects all T components of each in
	/// depth-first pre-order, parent before children.
	/// </summary>
	public static List<T> GetComponentsInChildrenRecursively<T>(Transform t) where T: Component
	{
		List<T> result = new List<T>();
		result.AddRange(t.GetComponents<T>());
		foreach (Transform tChild in t)
		{
			result.AddRange(GetComponentsInChildrenRecursively<T>(tChild));
		}
		return result;
	}

	/// <summary>
	/// Builds a single-cell quad of 2x2 vertices, scaled by 0.1 and centred by an offset of half
	/// that scaled size; width 20 and height 10 give x from -1 to 1 and y from -0.5 to 0.5.
	/// </summary>
	public static Mesh PrepareMesh(float meshWidth, float meshHeight)
	{
		Vector3 offset = new Vector3(-meshWidth /20f, -meshHeight / 20f, 0f);
		int xSegments			= 2;
		int ySegments			= 2;
		
		int numVerts			= xSegments * ySegments;
		
		/* vertices */
		Vector3[] vertices		= new Vector3[numVerts];
		Vector2[] uvs			= new Vector2[numVerts]; //all planes need a uv map unless using a custmo shader that defines the uvs automatically internally
		Vector2[] uvs2			= new Vector2[numVerts]; //only needed if you using a two channel texture.
		Vector2[] oneOneUv		= new Vector2[numVerts]; //Vertexbleded UVs - generally not needed
		int i = 0;
		 
		for(int y = 0;y<ySegments;y++)
		{
			for (int x = 0; x < xSegments; x++) 
			{
				/* vertex */	
				i = y * xSegments + x;
				
				// With two segments per axis, u and v are only 0 or 1, so the UVs cover the whole
				// texture.
				float	uCo = x / (xSegments - 1f);
				float 	vCo = y / (ySegments - 1f);
				
				vertices[i] = new Vector3(x * meshWidth / (xSegments - 1) * 0.1f, y * meshHeight / (ySegments - 1) * 0.1f, 0);
				
				//center the mesh
				vertices[i] += offset;
				
				uvs[i] = new Vector3(uCo, vCo, 0f);
			}
		}

		// (2-1)*(2-1)*6 = 6 indices, two triangles for the one cell.
		int[] triangles	= new int[(ySegments-1)*(xSegments-1)*6];
		
		i = 0;
		for(int y = 0;y<ySegments-1;y++)
		{
			for (int x = 0; x < xSegments-1; x++) 
			{
				// Triangles 0,2,1 and 2,3,1 both wind clockwise when seen from negative z, which
				// Unity treats as the front face.
				triangles[i++]	= (y * xSegments) + x;
				triangles[i++]	= ((y + 1) * xSegments) + x;
				triangles[i++]	= (y * xSegments) + x + 1;
				
				triangles[i++]	= ((y + 1) * xSegments) + x;
				triangles[i++]	= ((y + 1) * xSegments) + x + 1;
				triangles[i++]	= (y * xSegments) + x + 1;
			}
		}
		
		uvs2 = uvs.Clone () as Vector2[];
		oneOneUv = uvs.Clone () as Vector2[];
		
		/* create and return mesh */
		Mesh m = new Mesh ();
		// Width 20 and height 10 name the mesh "plane20x10".
		m.name = "plane" + meshWidth + "x" + meshHeight;
		m.vertices	= vertices;
		m.uv		= uvs2;
		m.uv2		= oneOneUv;
		m.triangles = triangles;
		m.RecalculateNormals ();
		return m;
	}
	
	/// <summary>
	/// Splits at most textWidth characters at a time, cutting at the last space after index 0 or
	/// else mid-word, and trims leading spaces from the rest; "aaa bbb ccc" at width 5 gives
	/// "aaa\nbbb\nccc\n", each line newline-terminated.
	/// </summary>
	static string Wrap(string text, int textWidth)
	{
		// Short text is returned unsplit.
		if (text.Length <= textWidth)
			return text;

		List<string> result = new List<string>();
		
		string line = String.Empty;

		while(text.Length > 0) {
			if (text.Length >= textWidth)
			{
				line = text.Substring(0, textWidth);
				int lastSpace = line.LastIndexOf(" ");
				if (lastSpace > 0)
					line = line.Substring(0, lastSpace);
			}
			else
			{
				line = text;
			}
			result.Add(line);
			text = text.Remove(0, line.Length).TrimStart(' ');
		}
	
		line = String.Empty;
							
		foreach(string l in result) {
			line += l+"\n";
		}
		return line;
	}

	/// <summary>
	/// CPU bilinear resampling via GetPixel and SetPixel. The source must be readable or GetPixel
	/// throws. Each target pixel maps back to (x*divX, y*divY) and blends four neighbours, reusing
	/// x1 or y1 at the right and top edges. Alpha is not blended: new Color(r,g,b) sets it to 1.
	/// </summary>
	public static Texture2D ResizeTexture(Texture2D tex, int width, int height)
	{
		int mFilterMode = 1;
		
		Texture2D src = tex;
		Texture2D resizedTexture = new Texture2D(width,height);
		
		var FilterMode=mFilterMode;
		
		if(FilterMode==1)
		{
			Color colorD=new Color();
			Color colorA=new Color();
			Color colorB=new Color();
			Color colorC=new Color();
			float divX=((float)src.width/width);
			float divY=((float)src.height/height);
			
			for(int y=0;y<height;++y)
			{
				for(int x=0;x<width;++x)
				{
					// bilinear interpolation is not the fatest but leaves great result at the bound
					
					var x1=(int)(divX*x);
					var x2=x1+1;
					if(x2>=src.width)x2=x1;
					
					var y1=(int)(divY*y);
					var y2=y1+1;
					if(y2>=src.height)y2=y1;
					
					
					// Source 100 wide, target 40: divX is 2.5, x 3 maps to 7.5, so x1 is 7, x2 is
					// 8 and each weighs 0.5.
					var xWeight=divX*x-x1;
					var yWeight=divY*y-y1;
					
					var xInvWeight=1f-xWeight;
					var yInvWeight=1f-yWeight;
					
					colorA=src.GetPixel(x1,y1);
					colorB=src.GetPixel(x2,y1);
					colorC=src.GetPixel(x1,y2);
					colorD=src.GetPixel(x2,y2);
					
					var c1=xInvWeight*colorA.b+xWeight*colorB.b;
					var c2=xInvWeight*colorC.b+xWeight*colorD.b;
					var fBlue=yInvWeight*c1+yWeight*c2;
					
					c1=xInvWeight*colorA.g+xWeight*colorB.g;
					c2=xInvWeight*colorC.g+xWeight*colorD.g;
					var fGreen=yInvWeight*c1+yWeight*c2;
					
					c1=xInvWeight*colorA.r+xWeight*colorB.r;
					c2=xInvWeight*colorC.r+xWeight*colorD.r;
					var fRed=yInvWeight*c1+yWeight*c2;
					resizedTexture.SetPixel(x,y,new Color(fRed,fGreen,fBlue));
				}
			}
			// Apply uploads the SetPixel results; without it the texture renders its previous
			// contents.
			resizedTexture.Apply();
		}
		
		return resizedTexture;
	}

	public static string StripBOM(string input)
	{
		return input;
	}
	
	public static Camera GetCameraWithTag(string tag)
	{
		// Camera.allCameras lists only enabled cameras, so a disabled camera is never returned;
		// the first tag match wins, else null.
		Camera[] cameras = Camera.allCameras;
		foreach (var cam in cameras)
		{
			if (cam.tag == tag)
				return cam;
		}
		return null;
	}

	public static IEnumerator WaitForFrames(int waitFrames)
	{
		// Post-decrement: 3 waits three frames, while zero or a negative count waits none.
		while (waitFrames-->0) 
			yield return new WaitForEndOfFrame();
	}

	public static IEnumerator WaitForSecondsRealTime(float waitSeconds)
	{
		// Real time ignores Time.timeScale, so the wait still ends while paused; it is polled once
		// per frame and can overshoot by up to a frame.
		float time = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - time < waitSeconds)
			yield return null;
	}
	/// <summary>
	/// Determine width of orthographic view
	/// </summary>
	/// <param name="camera"></param>
	/// <returns>view width</returns>
	public static float ScreenWorldWidth(Camera camera)
	{
		// -1 is the result both for a null camera and for a perspective camera; orthographicSize 5
		// on a 1920x1080 screen gives 5*2*1.777, about 17.78 world units, using the full screen
		// aspect rather than the camera's viewport.
		if (camera==null)
		{
			Debug.LogWarning("Camera is null");
			return -1f;
		}
		if (camera.orthographic)
		{
			float halfHeight = camera.orthographicSize;
			float aspect = Screen.width * 1f / Screen.height * 1f;
			return halfHeight * 2 * aspect;
		}
	
		return -1f;
	}

		
	/// <summary>
	/// Calculates meshes bounds in world coordinates.
	/// </summary>
	/// <returns>The objects bounds.</returns>
	/// <param name="gameObject">Game object.</param>
	public static Bounds CalculateObjectBounds(GameObject gameObject)
	{
		// GetComponentsInChildren includes the object itself but skips inactive children.
		MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		
		return CalculateObjectBounds(renderers);
	}
	
	/// <summary>
	/// Seeds the total from the first non-null renderer whose bounds differ from a default Bounds,
	/// then encapsulates every later non-null renderer. With no such renderer, a zero-size Bounds
	/// at the origin is returned. The second loop runs only after a seed was found, so a null array
	/// is never indexed.
	/// </summary>
	public static Bounds CalculateObjectBounds(MeshRenderer[] renderers)
	{
		Bounds totalBounds = new Bounds();
		int i = 0;
		Bounds b = new Bounds();
		
		if (renderers != null && renderers.Length > 0)
		{
			int firstMeshRendererIndex = 0;
			for (; firstMeshRendererIndex < renderers.Length; firstMeshRendererIndex++)
			{
				if (renderers[firstMeshRendererIndex] != null && renderers[firstMeshRendererIndex].bounds != new Bounds())
				{
					i = firstMeshRendererIndex + 1;
					totalBounds = new Bounds(renderers[firstMeshRendererIndex].bounds.center, renderers[firstMeshRendererIndex].bounds.size);
					break;
				}
			}
		}
		
		if(totalBounds != b)
		{
			for (int j = i; j < renderers.Length; j++) 
			{
				if (renderers[j] != null)
				{
					totalBounds.Encapsulate(renderers[j].bounds);
				}
			}
		}
		
		return totalBounds;
	}

	/// <summary>
	/// Copies shape values only (centre with size, radius, or radius and height) onto a same-type
	/// collider on dst, reusing an existing one; any other collider type just logs an error.
	/// </summary>
	public static void CopyColliderToObject(Collider source, GameObject dst)
	{
        if (source is BoxCollider)
        {
            BoxCollider col = GetOrAddComponent<BoxCollider>(dst);
            BoxCollider src = (BoxCollider)source;

            col.center = src.center;
			col.size = src.size;
		}
		else if(source is SphereCollider)
		{
			SphereCollider col = GetOrAddComponent<SphereCollider>(dst);
            SphereCollider src = (SphereCollider)source;
			col.center = src.center;
			col.radius = src.radius;
		}
		else if(source is CapsuleCollider)
		{
			CapsuleCollider col = GetOrAddComponent<CapsuleCollider>(dst);
            CapsuleCollider src = (CapsuleCollider)source;
			col.center = src.center;
			col.radius = src.radius;
			col.height = src.height;
		}
		else
		{
			Debug.LogError("Unsupported collider type");
		}
	}
	
	/**
	 * Returns the current version of operating system
	 * 
	 * @paramname              nil
	 * @return                 version of the operating system
	 */
	public static float GetiOSVersion()
	{
		float version = -1.0f;
		
		// Only the exact text "iPhone OS " is removed, so the remainder must begin with the
		// version digits for the parse below to succeed.
		string osVersionText = UnityEngine.SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
		// The major version is parsed, e.g. "iPhone OS 10.3" gives 10. A failed parse
		// overwrites the -1 with 0.
		int dot = osVersionText.IndexOf('.');
		float.TryParse(dot > 0 ? osVersionText.Substring(0, dot) : osVersionText, out version);

		return version;
	}	
}
