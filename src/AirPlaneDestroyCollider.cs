/*
 * Component that only holds a ColliderTypes value, set in the Inspector on its GameObject.
 */
using UnityEngine;

public class AirPlaneDestroyCollider : MonoBehaviour
{
	public ColliderTypes colliderType;
	
}
