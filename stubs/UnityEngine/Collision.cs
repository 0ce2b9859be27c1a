// Stand-in for the Unity engine: the collision data that the host passes with the OnCollision messages.
namespace UnityEngine
{
	public class Collision
	{
		readonly ContactPoint[] contactList;

		/// <summary>Host: a collision with the other collider, as the physics engine would report it.</summary>
		public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			contactList = contacts ?? new ContactPoint[0];
		}

		public Collider collider { get; }
		public Vector3 relativeVelocity { get; }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public ContactPoint[] contacts { get { return (ContactPoint[])contactList.Clone(); } }
	}

	public struct ContactPoint
	{
		/// <summary>Host: a contact between the two colliders at the point.</summary>
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point;
			this.normal = normal;
			this.thisCollider = thisCollider;
			this.otherCollider = otherCollider;
		}

		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider thisCollider { get; }
		public Collider otherCollider { get; }
	}
}
