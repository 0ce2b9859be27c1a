// Stand-in for the Unity engine: the rigidbody, a plain holder of its values; forces change its velocities, nothing
// integrates them into motion and there is no collision response.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		bool sleeping;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public Vector3 centerOfMass { get; set; }
		public Vector3 inertiaTensor { get; set; } = Vector3.one;
		public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
		/// <summary>
		/// Stored only; the force methods ignore it, so frozen axes still gain velocity here,
		/// unlike Unity.
		/// </summary>
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			sleeping = false;
			// Velocity changes at once here, for Force by force × fixedDeltaTime / mass: force (0,
			// 10, 0), mass 2 and step 0.02 add 0.1 on y. AddTorque does the same for
			// angularVelocity, whereas Unity gathers forces and applies them in the next physics
			// step.
			velocity += Change(force, mode, mass);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			sleeping = false;
			Quaternion toInertia = Quaternion.Inverse(rotation * inertiaTensorRotation);
			Vector3 local = toInertia * torque;
			Vector3 tensor = inertiaTensor;
			bool massScaled = mode == ForceMode.Force || mode == ForceMode.Impulse;
			local = new Vector3(Scaled(local.x, tensor.x, massScaled), Scaled(local.y, tensor.y, massScaled), Scaled(local.z, tensor.z, massScaled));
			angularVelocity += (rotation * inertiaTensorRotation) * Change(local, mode, 1f);
		}

		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), force), mode);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 centre = transform.TransformPoint(centerOfMass);
			Vector3 source = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 away = centre - source;
			float distance = (centre - explosionPosition).magnitude;
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			AddForce(away.normalized * (explosionForce * falloff), mode);
		}

		public void Sleep()
		{
			sleeping = true;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		static float Scaled(float value, float inertia, bool massScaled) { return massScaled && inertia > 0f ? value / inertia : value; }

		static Vector3 Change(Vector3 amount, ForceMode mode, float mass)
		{
			switch (mode)
			{
				case ForceMode.Force: return amount * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
				case ForceMode.Impulse: return amount / mass;
				default: return amount;
			}
		}
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationZ = 64 }
}
