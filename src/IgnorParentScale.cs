/*
 * Each frame sets its own X scale to the reciprocal of the parent's X scale, cancelling it, and
 * resets Y and Z to 1.
 */
using UnityEngine;

public class IgnorParentScale : MonoBehaviour {

	Vector3 localScale;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (transform.parent!=null)
		{
            if (Mathf.Abs(transform.parent.localScale.x)>0.01f)
            {
                // For example, a parent X of 2 gives 0.5, and a parent X of -1 gives -1, which
                // undoes the mirroring.
                transform.localScale = new Vector3(1.0f / transform.parent.localScale.x, 1.0f, 1.0f);
            }
            else
            {
                // A near-zero parent scale collapses the width instead of dividing by it.
                transform.localScale = new Vector3(0, 1.0f, 1.0f);
            }
        }
	}
}
