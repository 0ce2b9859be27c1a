// Stand-in for the Unity engine: materials and shaders, holding the values set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<int, Color> colors = new Dictionary<int, Color>();
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
		int queue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			queue = source.queue;
			colors = new Dictionary<int, Color>(source.colors);
			floats = new Dictionary<int, float>(source.floats);
			vectors = new Dictionary<int, Vector4>(source.vectors);
			textures = new Dictionary<int, Texture>(source.textures);
			offsets = new Dictionary<int, Vector2>(source.offsets);
		}

		public Shader shader { get; set; }

		public int renderQueue
		{
			get { return queue >= 0 ? queue : (shader == null ? (int)Rendering.RenderQueue.Geometry : shader.renderQueue); }
			set { queue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Vector2 mainTextureOffset
		{
			get
			{
				Vector2 offset;
				return offsets.TryGetValue(Shader.PropertyToID("_MainTex"), out offset) ? offset : Vector2.zero;
			}
			set { offsets[Shader.PropertyToID("_MainTex")] = value; }
		}

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

		/// <summary>
		/// This is true for any property set so far on this material, and always for _Color and
		/// _MainTex, whereas Unity answers from the properties the shader declares.
		/// </summary>
		public bool HasProperty(int nameID)
		{
			return colors.ContainsKey(nameID) || floats.ContainsKey(nameID) || vectors.ContainsKey(nameID) || textures.ContainsKey(nameID)
				|| nameID == Shader.PropertyToID("_Color") || nameID == Shader.PropertyToID("_MainTex");
		}

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { colors[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		public Color GetColor(int nameID)
		{
			Color value;
			return colors.TryGetValue(nameID, out value) ? value : Color.white;
		}

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

		public float GetFloat(int nameID)
		{
			float value;
			return floats.TryGetValue(nameID, out value) ? value : 0f;
		}

		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetVector(int nameID, Vector4 value) { vectors[nameID] = value; }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

		public Texture GetTexture(int nameID)
		{
			Texture value;
			return textures.TryGetValue(nameID, out value) ? value : null;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

		Shader(string name) { this.name = name; }

		public int renderQueue
		{
			// The queue is guessed from the shader's name here, whereas Unity takes it from the
			// Queue tag the shader declares.
			get { return name.StartsWith("Transparent") || name.Contains("Alpha Blended") ? (int)Rendering.RenderQueue.Transparent : (int)Rendering.RenderQueue.Geometry; }
		}

		/// <summary>
		/// Any name yields a shader here, created on first request and cached, whereas Unity
		/// returns null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!shaders.TryGetValue(name, out shader))
			{
				shader = new Shader(name);
				shaders[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!propertyIds.TryGetValue(name, out id))
			{
				id = propertyIds.Count + 1;
				propertyIds[name] = id;
			}
			return id;
		}
	}
}
