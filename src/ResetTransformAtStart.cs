/*
 * On Start, detaches the object from its parent, places it at the world origin with identity
 * rotation and unit scale, then reattaches it to the same parent.
 */
using UnityEngine;

public class ResetTransformAtStart : MonoBehaviour
{
	void Start()
	{
		Transform originalParent = transform.parent;
		transform.parent = null;
		transform.position = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		transform.parent = originalParent;
	}
}
