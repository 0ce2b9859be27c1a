// Stand-in for the Unity engine: physics queries, testing rays, sphere casts and boxes against the world bounds of the
// enabled colliders on active objects (a plain ray-box test), honouring layer masks and triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
		{
			foreach (Object o in Object.FindAll(typeof(Collider)))
			{
				Collider collider = (Collider)o;
				if (!collider.enabled || ((1 << collider.gameObject.layer) & layerMask) == 0) continue;
				// Only Ignore skips triggers in this stub, so UseGlobal always hits them; Unity
				// decides UseGlobal by its Physics.queriesHitTriggers setting.
				if (collider.isTrigger && triggers == QueryTriggerInteraction.Ignore) continue;
				yield return collider;
			}
		}

		static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers, List<RaycastHit> hits)
		{
			if (direction.sqrMagnitude == 0f) return false;
			direction = direction.normalized;
			foreach (Collider collider in Candidates(layerMask, triggers))
			{
				Bounds box = collider.bounds;
				Bounds reach = box;
				reach.Expand(radius * 2f);
				float distance;
				if (!Enter(reach, origin, direction, out distance) || distance > maxDistance) continue;
				Vector3 centre = origin + direction * distance;
				Vector3 point = radius > 0f ? Closest(box, centre) : centre;
				hits.Add(new RaycastHit(collider, point, distance));
			}
			return hits.Count > 0;
		}

		/// <summary>Where the ray enters the box; false when it misses or starts inside.</summary>
		static bool Enter(Bounds box, Vector3 origin, Vector3 direction, out float distance)
		{
			distance = 0f;
			Vector3 min = box.min, max = box.max;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(direction[i]) < 1e-12f)
				{
					if (origin[i] < min[i] || origin[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - origin[i]) / direction[i];
				float t2 = (max[i] - origin[i]) / direction[i];
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			if (enter > exit || enter < 0f) return false;
			distance = enter;
			return true;
		}

		static Vector3 Closest(Bounds box, Vector3 point)
		{
			Vector3 min = box.min, max = box.max;
			return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			foreach (RaycastHit hit in hits)
				if (hitInfo.collider == null || hit.distance < hitInfo.distance) hitInfo = hit;
			return hitInfo.collider != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, hits);
			return Nearest(hits, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, hits);
			return hits.ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, hits);
			return Nearest(hits, out hitInfo);
		}

		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, hits);
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++) results[i] = hits[i];
			return count;
		}

		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Bounds box = BoundsMath.Transform(Matrix4x4.TRS(center, orientation, Vector3.one), new Bounds(Vector3.zero, halfExtents * 2f));
			int count = 0;
			foreach (Collider collider in Candidates(mask, queryTriggerInteraction))
			{
				if (count >= results.Length) break;
				if (collider.bounds.Intersects(box)) results[count++] = collider;
			}
			return count;
		}
	}

	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public struct RaycastHit
	{
		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			this.collider = collider;
			this.point = point;
			this.distance = distance;
		}

		public Collider collider { get; }
		public Vector3 point { get; }
		public float distance { get; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}
}
