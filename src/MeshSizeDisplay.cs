/*
 * Copies the Renderer's world bounds into a public field at Start and every frame, in edit mode
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshSizeDisplay : MonoBehaviour {
	public Bounds rendererBounds;

	void Start () {
		rendererBounds = GetComponent<Renderer>().bounds;
	}

	void Update () {
		rendererBounds = GetComponent<Renderer>().bounds;
	}
}
