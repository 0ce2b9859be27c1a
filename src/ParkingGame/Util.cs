/*
 * Static helpers that components call directly: platform and screen checks, ids, mesh and texture
 * building, bounds measuring and debug drawing, component lookup over hierarchies, color strings,
 * coroutine waits and collider copying. The only shared state is the cached editor flag and the
 * separator, which both color methods use so that their text formats match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ParkingGame.Levels;
using System;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

namespace ParkingGame
{
	public static class Util
	{

		 private static bool? isEditor;
		/// <summary>
		/// Placed between color components by ColorToString and split on by ColorFromString; as a
		/// control character it does not clash with the characters of the numbers.
		/// </summary>
		public static char separator = (char)30;
		/// <summary>
		/// Returns true for the two desktop editor platforms and the two desktop player platforms
		/// listed, and checks the platform only once.
		/// </summary>
		public static bool IsInEditor()
		{
            if (!isEditor.HasValue)
                isEditor = (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer);
            return isEditor.Value;
		}
		/// <summary>
		/// Adds a random value from 0 to 999999 to the truncated timestamp, so two calls in the
		/// same millisecond usually differ, though a collision is still possible.
		/// </summary>
		public static int CreateUniqueId()
		{
			return (int)TimeStamp() + Random.Range( 0, 1000000 );
		}
		/// <summary>
        /// Milliseconds elapsed since the Unix epoch in local time, truncated to int
        /// </summary>
        public static int TimeStamp()
		{
			DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			return (int)(long)(DateTime.Now - unixEpoch.ToLocalTime()).TotalMilliseconds;
		}
		/// <summary>
		/// Points on the edges count as inside. An axis whose min exceeds its max is skipped, so
		/// with xMin 5 and xMax 2 only y decides.
		/// </summary>
		public static bool Contains (Rect rect, Vector2 position)
		{
			if (rect.xMin <= rect.xMax && (position.x < rect.xMin || position.x > rect.xMax))
				return false;
			if (rect.yMin <= rect.yMax && (position.y < rect.yMin || position.y > rect.yMax))
				return false;
			return true;
		}
		/// <summary>
		/// Zero counts as positive: Sign(0) returns 1.
		/// </summary>
		public static float Sign(float value)
		{
			return Sign(value, 1f);
		}

		/// <summary>
		/// Copies only the name, vertices, uv, colors and triangles; normals and other uv channels
		/// are left empty.
		/// </summary>
		public static Mesh CreateMeshCopy(Mesh sourceMesh)
		{
			Mesh result = new Mesh();
			result.name = sourceMesh.name;
			result.Clear();
			result.vertices = sourceMesh.vertices;
			result.uv = sourceMesh.uv;
			result.colors = sourceMesh.colors;
			result.triangles = sourceMesh.triangles;
			return result;
		}
		/// <summary>
		/// systemMemorySize is in megabytes, and a reported 0 counts as not low. With the default
		/// limit, 512 counts as low and 513 does not.
		/// </summary>
		public static bool IsLoMemory (int memory = 512)
		{
			if (SystemInfo.systemMemorySize == 0)
				return false;
			return SystemInfo.systemMemorySize <= memory;
		}
		
		public static void setBackStandardShaderRenderQueue (Material material)
		{
			// Materials without _Mode keep their queue; the 0.1 tolerance lets the float mode
			// match the whole numbers it stores.
			if (material.HasProperty ("_Mode")) {
				float mode = material.GetFloat ("_Mode");
				// Fade (2) and transparent (3) both go to the Transparent queue, while cutout (1)
				// goes to AlphaTest.
				if ((Math.Abs (mode - 2) < 0.1) || (Math.Abs (mode - 3) < 0.1))
					material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
				else if (Math.Abs (mode - 1) < 0.1)
					material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.AlphaTest;
				else
					material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Geometry;
			}
		}

		/// <summary>
		/// Min and max make the test independent of orientation. Both limits are strict, so 768 by
		/// 1024 is not HD but 800 by 1280 is.
		/// </summary>
		public static bool IsScreenHD ()
		{
			int shortest = Mathf.Min(Screen.width, Screen.height);
			int longest = Mathf.Max(Screen.width, Screen.height);
			return (shortest > 768) && (longest > 1024);
		}

		public static bool IsScreenBig ()
		{
			int shortest = Mathf.Min(Screen.width, Screen.height);
			int longest = Mathf.Max(Screen.width, Screen.height);
			return (shortest > 700) && (longest > 1000);
		}
		
		public static void SetMeshColors (UnityEngine.Mesh mesh, Color col)
		{
			// One entry per vertex, since mesh.colors must match the vertex count.
			Color [] colors = new Color[mesh.vertices.Length];
			for (int i = 0; i < mesh.vertices.Length; ++i)
				colors [i] = col;
			mesh.colors = colors;
		}
		
		public static Vector3 TranslatePointerPosition (Camera camera, Vector3 pointer)
		{
			Vector3 newpos = Vector3.zero;
			newpos = camera.ScreenToWorldPoint (pointer);
			// The depth from ScreenToWorldPoint is replaced, so the point always sits one unit
			// past the camera's z.
			newpos.z = camera.transform.position.z + 1f;
			return newpos;
		}
		
		/// <summary>
		/// Draws the four edges of the bounds' x-y rectangle at the center's z, plus one diagonal
		/// from min to max; lines last one frame.
		/// </summary>
		public static void DrawBounds (Bounds bounds, Color col)
		{
			Debug.DrawLine (new Vector3(bounds.max.x, bounds.max.y, bounds.center.z), new Vector3(bounds.min.x, bounds.max.y, bounds.center.z), col);
			Debug.DrawLine (new Vector3(bounds.max.x, bounds.max.y, bounds.center.z), new Vector3(bounds.max.x, bounds.min.y, bounds.center.z), col);
			Debug.DrawLine (new Vector3(bounds.min.x, bounds.max.y, bounds.center.z), new Vector3(bounds.min.x, bounds.min.y, bounds.center.z), col);
			Debug.DrawLine (new Vector3(bounds.min.x, bounds.min.y, bounds.center.z), new Vector3(bounds.max.x, bounds.min.y, bounds.center.z), col);
			Debug.DrawLine (bounds.min, bounds.max, col);
		}

		public static void DrawRect (Rect rect, Color col, float depth)
		{
			Debug.DrawLine (new Vector3(rect.xMax, rect.yMax, depth), new Vector3(rect.xMin, rect.yMax, depth), col);
			Debug.DrawLine (new Vector3(rect.xMax, rect.yMax, depth), new Vector3(rect.xMax, rect.yMin, depth), col);
			Debug.DrawLine (new Vector3(rect.xMin, rect.yMax, depth), new Vector3(rect.xMin, rect.yMin, depth), col);
			Debug.DrawLine (new Vector3(rect.xMin, rect.yMin, depth), new Vector3(rect.xMax, rect.yMin, depth), col);
		}
		
		public static void ResetTransform (Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			transform.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// An explicit stack replaces recursion, so root and every descendant at any depth get the
		/// layer.
		/// </summary>
		public static void MoveToLayer (this Transform root, int layer)
		{
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root);

			while (stack.Count > 0)
			{
				Transform current = stack.Pop();
				current.gameObject.layer = layer;
				foreach (Transform child in current)
				{	
					stack.Push(child);
				}
			}
		}
		
		public static Color ColorFromString (string serial)
		{
			// Needs at least three parts; a fourth is ignored and alpha is always 1. Too few
			// parts, or any part failing float.Parse, gives white.
			string [] parts = serial.Split (Util.separator);
			Color result = Color.white;
			if (parts.Length > 2)
			{
				try
				{
					result = new Color (float.Parse (parts [0]), float.Parse (parts [1]), float.Parse (parts [2]));
				}
				catch
				{
				}
			}
			return result;
		}
		
		public static string ColorToString (Color color)
		{
			return color.r.ToString () + separator +
			color.g.ToString () + separator + color.b.ToString ();
		}

		/// <summary>
		/// Returns exactly 1 or -1 for nonzero input; zero, including -0, returns defaultWhenZero.
		/// </summary>
		public static float Sign (float value, float defaultWhenZero)
		{
			if (value > 0)
				return 1;
			if (value < 0)
				return -1;
			return defaultWhenZero;
		}

		public static int BoolToInt (bool val)
		{
			return val ? 1 : 0;
		}

		public static bool IntToBool (int val)
		{
			return val != 0;
		}

		/// <summary>
		/// true allows rotation to all four orientations; false locks the screen to LandscapeLeft
		/// and clears every autorotate flag.
		/// </summary>
		public static void SwitchAutorotationState(bool state)
		{
			if (state)
				Screen.orientation = ScreenOrientation.AutoRotation;
			else
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			Screen.autorotateToLandscapeLeft = state;
			Screen.autorotateToLandscapeRight = state;
			Screen.autorotateToPortrait = state;
			Screen.autorotateToPortraitUpsideDown = state;
		}

		public static T GetOrAddComponent <T> (GameObject gameObject)
			where T : Component
		{
			T result;
			result = gameObject.GetComponent<T> ();
			if (result == null)
			{
				result = gameObject.AddComponent<T> ();
			}
			return result;
		}

		public static bool HasComponentInChildren<T> (GameObject go) where T : Component
		{
			var result = (T)go.GetComponentInChildren (typeof (T));
			return result != null;
		}

		/// <summary>
		/// GetComponentsInChildren already includes t's own components, so t's first T appears
		/// twice until Distinct removes the repeat, leaving it first.
		/// </summary>
		public static T [] GetComponentsInChildrenAndParent<T> (Transform t)
			where T : Component
		{
			List<T> result = new List<T> ();
			T comp = t.GetComponent<T> ();
			if (comp != null)
			{
				result.Add (comp);
			}
			result.AddRange (t.GetComponentsInChildren<T> ());
			return result.Distinct ().ToArray ();
		}

		/// <summary>
		/// Depth first: t's components come before each child's subtree, in child order.
		/// </summary>
		public static List<T> GetComponentsInChildrenRecursively<T> (Transform t) where T : Component
		{
			List<T> result = new List<T> ();

			result.AddRange (t.GetComponents<T> ());

			foreach (Transform child in t)
			{
				result.AddRange (GetComponentsInChildrenRecursively<T> (child));
			}

			return result;
		}
		
		/// <summary>
		/// Builds one quad from a 2 by 2 vertex grid, a tenth of the given size and centered on the
		/// origin: width 10 gives x from -0.5 to 0.5. Vertex n = y * columns + x, so 0 is bottom
		/// left, 1 bottom right, 2 top left and 3 top right.
		/// </summary>
		public static Mesh PrepareMesh (float meshWidth, float meshHeight)
		{
			Vector3 bottomLeft = new Vector3((0 - meshWidth) / 20, (0 - meshHeight) / 20, 0);
			int columns = 2;
			int rows = 2;
			int size = columns * rows;
			Vector3[] vertices = new Vector3[size];
			Vector2[] uvs = new Vector2[size]; 
			Vector2[] uvs2 = new Vector2[size]; 
			Vector2[] uvs3 = new Vector2[size];   

			for (int x = 0; x < columns; x++) 
			for (int y = 0; y < rows; y++) 
			{
				int n = y * columns + x;
				
				float u = x / (columns - 1f);
				float v = y / (rows - 1f);
				vertices[n] = new Vector3(x * meshWidth / (columns - 1) * 0.1f, y * meshHeight / (rows - 1) * 0.1f, 0);
				vertices[n] += bottomLeft;
				uvs[n] = new Vector3(u, v, 0);
			}

			const int indexCountPerQuad = 6;
			int[] triangles = new int[(rows - 1) * (columns - 1) * indexCountPerQuad];
			int index = 0;
			// With a single cell the loops run once, giving triangles 0, 2, 1 and 2, 3, 1.
			for (int x = 0; x < (rows - 1); x++)
			for (int y = 0; y < (columns - 1); y++)
			{
				// Two triangles per cell. Here x walks the rows and y the columns.
				triangles[index++] = x * columns + y;
				triangles[index++] = (x + 1) * columns + y;
				triangles[index++] = x * columns + y + 1;
				triangles[index++] = (x + 1) * columns + y;
				triangles[index++] = (x + 1) * columns + y + 1;
				triangles[index++] = x * columns + y + 1;
			}
			uvs2 = (Vector2[]) uvs.Clone ();
			uvs3 = (Vector2[]) uvs.Clone ();
			// Create a new Mesh and populate with the data
			Mesh mesh = new Mesh ();
			mesh.name = "plane" + meshWidth + "x" + meshHeight;
			mesh.vertices = vertices;
			mesh.uv = uvs2;
			mesh.uv2 = uvs3;
			mesh.triangles = triangles;
			mesh.RecalculateNormals ();

			return mesh;
		}

		/// <summary>
		/// Cuts text into lines of at most textWidth characters, at the last space in each window
		/// unless that space is first, else mid-word. The space stays at the head of the next line,
		/// and each line ends with a newline: "aaa bbb ccc" at width 5 gives "aaa\n bbb\n ccc\n".
		/// Short text returns unchanged, with no newline.
		/// </summary>
		static string Wrap (string text, int textWidth)
		{
			if (text.Length <= textWidth)
				return text;
			
			List<string> strings = new List<string> ();
			string restString = string.Empty;
			while (text.Length > 0)
			{
				if (text.Length >= textWidth)
				{
					restString = text.Substring (0, textWidth);
					int lastSpace = restString.LastIndexOf (" ");
					if (lastSpace > 0)
						restString = restString.Substring (0, lastSpace);
				}
				else
				{
					restString = text;
				}
				strings.Add (restString);
				text = text.Remove (0, restString.Length);
			}
			
			restString = string.Empty;
			foreach (string str in strings)
				restString += str + "\n";
			return restString;	
		}

		/// <summary>
		/// Resizes the texture.
		/// </summary>
		public static Texture2D ResizeTexture (Texture2D tex, int width, int height)
		{
			int MODE = 1;
			Texture2D result = new Texture2D (width, height);
			
			if (MODE == 1) {
				Color c1, c2, c3, c4;
				float px, py, percentX, percentY, i1, i2;
				int lx, ly, nextX, nextY, top, bottom;
				float sx = (float)tex.width / width;
				float sy = (float)tex.height / height;
				for (int x = 0; x < width; x++)
				for(int y = 0; y < height; y++)
				{
					px = Mathf.Floor(x * sx);
					py = Mathf.Floor(y * sy);
					lx = (int)px;
					ly = (int)py;
					// nextX and nextY hold the next column and the next row, clamped at the last
					// pixel.
					nextX = lx + 1;
					if (!(nextX < tex.width))
						nextX = lx;
					nextY = ly + 1;
					if (!(nextY < tex.height))
						nextY = ly;
					// After the flip, percentX and percentY weight the lower-left pixel: shrinking
					// a 4 pixel row to 2 gives sx 2, so target x 1 takes source pixel 2 alone;
					// enlarging 2 to 4 gives sx 0.5, so target x 1 mixes pixels 0 and 1 equally.
					percentX = x * sx - lx;
					percentY = y * sy - ly;
					percentX = 1f - percentX;
					percentY = 1f - percentY;
					c1 = tex.GetPixel(lx, ly);
					c2 = tex.GetPixel(nextX, ly);
					c3 = tex.GetPixel(lx, nextY);
					c4 = tex.GetPixel(nextX, nextY);
					i1 = percentX * c1.b + (1f - percentX) * c2.b;
					i2 = percentX * c3.b + (1f - percentX) * c4.b;
					float b = percentY * i1 + (1f - percentY) * i2;

					i1 = percentX * c1.g + (1f - percentX) * c2.g;
					i2 = percentX * c3.g + (1f - percentX) * c4.g;
					float g = percentY * i1 + (1f - percentY) * i2;

					i1 = percentX * c1.r + (1f - percentX) * c2.r;
					i2 = percentX * c3.r + (1f - percentX) * c4.r;
					float r = percentY * i1 + (1f - percentY) * i2;
					result.SetPixel(x, y, new Color(r, g, b));
				}
				// Apply uploads the SetPixel changes; without it the texture would not show them.
				result.Apply();

			}
			return result;
		}

		public static string StripBOM (string input)
		{
			return input;
		}

		/// <summary>
		/// Camera.allCameras lists only enabled cameras, so a disabled tagged camera is not found.
		/// </summary>
		public static Camera GetCameraWithTag (string tag)
		{
			Camera [] cameras = Camera.allCameras;
			foreach (Camera camera in cameras)
			{
				if (camera.tag == tag)
				{
					return camera;
				}
			}
			return null;
		}

		/// <summary>
		/// Yields one WaitForEndOfFrame per frame; a count of zero or less ends at once. Run with
		/// StartCoroutine.
		/// </summary>
		public static IEnumerator WaitForFrames(int waitFrames)
		{
			while (waitFrames-- > 0)
				yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Uses realtimeSinceStartup, so Time.timeScale, even 0, does not stretch the wait.
		/// </summary>
		public static IEnumerator WaitForSecondsRealTime (float waitSeconds)
		{
			float time = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - time < waitSeconds)
			yield return null;
		}

		/// <summary>
        /// Вычисляет ширину экрана в юнитах при текущем разрешении
        /// </summary>
        /// <param name="camera"></param>
        /// <returns>Ширину экрана в юнитах. В случае, если что-то пошло совсим не так, возвращает -1</returns>
        public static float ScreenWorldWidth(this Camera camera)
		{
			if (camera == null)
			{
				Debug.LogWarning("Camera is null");
				return -1;
			}

			// orthographicSize is half the view height, so width is twice it times the aspect:
			// size 5 at 1920 by 1080 gives about 17.78.
			if ( camera.orthographic )
			{
				float cameraSize = camera.orthographicSize;
				float aspect = ( float )Screen.width / Screen.height;
				float screenWidth = cameraSize * 2f * aspect; //screenWidth == screen width in units

				return screenWidth;
			}

			return -1;
		}

		public static Bounds CalculateObjectBounds (GameObject gameObject)
		{
			MeshRenderer [] renderers = gameObject.GetComponentsInChildren<MeshRenderer> ();
			return CalculateObjectBounds (renderers);
		}

		/// <summary>
		/// The first non-null renderer with non-zero bounds seeds the result, and each later
		/// non-null renderer is then encapsulated. A null or empty array, or one with no such
		/// renderer, returns a zero Bounds, and the guard below then skips the loop.
		/// </summary>
		public static Bounds CalculateObjectBounds (MeshRenderer [] renderers)
		{
			Bounds result = new Bounds ();
			int startId = 0;
			if ((renderers != null) && !(renderers.Length == 0))
			{
				for (int i = 0; i < renderers.Length; ++i)
				{
					if ((renderers [i] != null) && (renderers [i].bounds != new Bounds ()))
					{
						startId = i + 1;
						result = new Bounds (renderers [i].bounds.center, renderers [i].bounds.size);
						break;
					}
				}
			}
			
			if (result != new Bounds ())
			{
				for (int i = startId; i < renderers.Length; ++i)
				{
					if (renderers [i] != null)
					{
						result.Encapsulate (renderers [i].bounds);
					}
				}
			}
			
			return result;
		}
		
		public static Bounds CalculateObjectBoundsSR (GameObject gameObject)
		{
			SkinnedMeshRenderer [] renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer> ();
			return CalculateObjectBoundsSR (renderers);
		}

		public static Bounds CalculateObjectBoundsSR (SkinnedMeshRenderer [] renderers)
		{
			Bounds result = new Bounds ();
			int startId = 0;
			if ((renderers != null) && !(renderers.Length == 0))
			{
				for (int i = 0; i < renderers.Length; ++i)
				{
					if ((renderers [i] != null) && (renderers [i].bounds != new Bounds ()))
					{
						startId = i + 1;
						result = new Bounds (renderers [i].bounds.center, renderers [i].bounds.size);
						break;
					}
				}
			}
			
			if (result != new Bounds ())
			{
				for (int i = startId; i < renderers.Length; ++i)
				{
					if (renderers [i] != null)
					{
						result.Encapsulate (renderers [i].bounds);
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Copies shape values only. A collider of the same type already on dst is reused, and
		/// other collider types only log an error.
		/// </summary>
		public static void CopyColliderToObject (Collider source, GameObject dst)
		{
			if (source is BoxCollider)
			{
				BoxCollider dstCollider = GetOrAddComponent<BoxCollider> (dst);
				BoxCollider sourceCollider = ( BoxCollider )source;
				dstCollider.center = sourceCollider.center;
				dstCollider.size = sourceCollider.size;
			}
			else if (source is SphereCollider)
			{
				SphereCollider dstCollider = GetOrAddComponent<SphereCollider> (dst);
				SphereCollider sourceCollider = ( SphereCollider )source;
				dstCollider.center = sourceCollider.center;
				dstCollider.radius = sourceCollider.radius;
			}
			else if (source is CapsuleCollider)
			{
				CapsuleCollider dstCollider = GetOrAddComponent<CapsuleCollider> (dst);
				CapsuleCollider sourceCollider = ( CapsuleCollider )source;
				dstCollider.center = sourceCollider.center;
				dstCollider.radius = sourceCollider.radius;
				dstCollider.height = sourceCollider.height;
			}
			else
			{
				Debug.LogError ("Unsupported collider type");
			}
		}

		/// <summary>
		/// Drops the prefix and parses the part before the first dot as the major version. A failed
		/// parse leaves 0, since TryParse always sets version, so -1 is never returned.
		/// </summary>
		public static float GetiOSVersion()
		{
			float version = -1;
			string versionText = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
			int dot = versionText.IndexOf('.');
			float.TryParse(dot > 0 ? versionText.Substring(0, dot) : versionText, out version);
			return version;
		}
	}

	
}
