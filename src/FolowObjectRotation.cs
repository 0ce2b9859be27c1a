/*
 * After each frame's updates, copies the selected Euler axes of the anchor's local rotation onto
 * this transform's local rotation and leaves the other axes as they are. Nothing happens without
 * an anchor.
 */
using UnityEngine;

public class FolowObjectRotation : MonoBehaviour {

	public Transform anchor;
	public bool axisX, axisY, axisZ;

	Vector3 rotation;
	
	void LateUpdate () {
		if (anchor) {
			rotation = transform.localRotation.eulerAngles;
			if(axisX) 	rotation.x = (anchor.localRotation.eulerAngles).x;
			if (axisY)	rotation.y = (anchor.localRotation.eulerAngles).y;
			if (axisZ)	rotation.z = (anchor.localRotation.eulerAngles).z;
			
			transform.localRotation = Quaternion.Euler (rotation);
		}
	}
}
