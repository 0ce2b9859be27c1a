/*
 * Grounds an object by the sphere collider on it and draws that sphere in the editor; without a
 * sphere collider or a road, the ground offset falls back to the object's world y.
 */
using UnityEngine;

namespace ParkingGame
{
	public class ColliderSphereMovementHelper : MovementHelper
	{
		public Color gizmoColorBase = new Color(1, 1, 1, 0.5f);
		SphereCollider collider;
		SphereCollider Collider
		{
			get
			{
				if (collider == null)
					collider = GetComponent<Collider>() as SphereCollider;
				return collider;
			}
		}
		

		protected override float CalculateGroundOffset()
		{
			if ((Collider != null) && (Road.Instance != null))
			{
				return Road.Instance.transform.position.y + 
					collider.radius / 2 * transform.localScale.y -
					collider.center.y;
			}
			
			return transform.position.y;
		}

		public void OnDrawGizmos()
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = gizmoColorBase;
			Gizmos.DrawSphere(Vector3.zero + Collider.center, collider.radius); 
			Gizmos.color = Color.red;
			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.DrawRay(transform.position + Collider.center + 
				transform.forward * (Collider.radius / 2 * transform.localScale.z), transform.forward*2);
		}

	}
}
