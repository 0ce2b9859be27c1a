// Stand-in for the Unity engine: renderers, holding their materials and giving world bounds from the transform and mesh; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Reading material or materials swaps in a per-renderer copy named with " (Instance)" the
	/// first time, and ownInstances records it, while the shared getters return copies of the
	/// stored array.
	/// </summary>
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		readonly List<Material> ownInstances = new List<Material>();

		public bool enabled { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		/// <summary>True while enabled on an active object that an enabled camera's view holds.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera camera in Camera.allCameras)
					if (camera.SeesBounds(b)) return true;
				return false;
			}
		}

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				if (shared.Length == 0) shared = new[] { value };
				else
				{
					Material[] updated = (Material[])shared.Clone();
					updated[0] = value;
					shared = updated;
				}
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				if (shared.Length == 0) sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
				return Instance(0);
			}
			set
			{
				sharedMaterial = value;
				if (value != null) ownInstances.Add(value);
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[shared.Length];
				for (int i = 0; i < shared.Length; i++) result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int index)
		{
			if (shared[index] != null && !ownInstances.Contains(shared[index]))
			{
				Material copy = new Material(shared[index]);
				copy.name = shared[index].name + " (Instance)";
				ownInstances.Add(copy);
				Material[] updated = (Material[])shared.Clone();
				updated[index] = copy;
				shared = updated;
			}
			return shared[index];
		}

		public Bounds bounds { get { return BoundsMath.Transform(transform.localToWorldMatrix, LocalBounds()); } }

		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds();
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds(); }
	}

	/// <summary>
	/// LocalBounds is not overridden here, so bounds come from an empty box at the local origin,
	/// whereas Unity's cover the sprite.
	/// </summary>
	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}
}
