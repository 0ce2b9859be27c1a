// Stand-in for the Unity engine: wheel colliders, holding the torques and steer set on them; the ground is found by a ray down.
namespace UnityEngine
{
	public class WheelCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }

		internal override Bounds WorldBounds() { return BoundsMath.Sphere(transform, center, radius); }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			RaycastHit ground;
			if (!CastDown(out ground)) return false;
			// Only point is filled in this stub, whereas Unity's WheelHit also reports the
			// collider, normal, force and slips.
			hit.point = ground.point;
			return true;
		}

		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			Vector3 up = transform.up;
			RaycastHit ground;
			if (CastDown(out ground)) pos = ground.point + up * radius;
			else pos = transform.TransformPoint(center) - up * suspensionDistance;
			quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
		}

		bool CastDown(out RaycastHit ground)
		{
			ground = new RaycastHit();
			bool found = false;
			Rigidbody own = attachedRigidbody;
			foreach (RaycastHit hit in Physics.RaycastAll(transform.TransformPoint(center), -transform.up, radius + suspensionDistance))
			{
				if (hit.collider == this || hit.collider.isTrigger || (own != null && hit.collider.attachedRigidbody == own)) continue;
				if (!found || hit.distance < ground.distance)
				{
					ground = hit;
					found = true;
				}
			}
			return found;
		}
	}

	public struct WheelHit
	{
		public Vector3 point { get; set; }
	}
}
