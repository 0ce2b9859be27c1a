/*
 * Each frame, puts this object ten units above its parent, looking straight down and turned with
 * the parent's heading.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour {
	Transform mTranform;
	void Start () {
		mTranform = transform;
	}
	
	void Update () {
		mTranform.position = mTranform.parent.position + Vector3.up*10;
		mTranform.rotation = Quaternion.LookRotation(-Vector3.up,-mTranform.parent.forward);
	}
}
