// Stand-in for the Unity engine: colliders, whose world bounds come from the transform (centre and size scaled); no collision response.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds() { return BoundsMath.Transform(transform.localToWorldMatrix, LocalBounds()); }

		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds() { return BoundsMath.Sphere(transform, center, radius); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		internal override Bounds LocalBounds()
		{
			float width = radius * 2f;
			return new Bounds(center, new Vector3(width, Mathf.Max(height, width), width));
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds(); }
	}

	static class BoundsMath
	{
		/// <summary>The world box around a local box carried by the matrix.</summary>
		public static Bounds Transform(Matrix4x4 localToWorld, Bounds local)
		{
			Bounds result = new Bounds(localToWorld.MultiplyPoint3x4(local.center), Vector3.zero);
			Vector3 e = local.extents;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				result.Encapsulate(localToWorld.MultiplyPoint3x4(corner));
			}
			return result;
		}

		/// <summary>The world box around a sphere, scaled by the largest axis of the scale as Unity does.</summary>
		public static Bounds Sphere(Transform transform, Vector3 center, float radius)
		{
			Vector3 scale = transform.lossyScale;
			float largest = Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			return new Bounds(transform.TransformPoint(center), Vector3.one * (radius * largest * 2f));
		}
	}
}
