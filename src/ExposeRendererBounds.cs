using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ExposeRendererBounds : MonoBehaviour
{
public Bounds bounds;

void Start()
{

}

// Update is called once per frame
void Update()
{
// Copied every frame, in the editor too, as world-space renderer bounds.
bounds = GetComponent<Renderer>().bounds;
}
}
