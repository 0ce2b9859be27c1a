/*
 * Mirrors a camera horizontally by scaling the projection matrix's x by -1. While the camera is
 * mirrored, culling is flipped during its render so that mirrored faces are still drawn.
 */
using UnityEngine;

public class InvertCamera : MonoBehaviour {


    private Camera _camera;
    public bool invert;

    // Use this for initialization
    void Start()
    {
        _camera = GetComponent<Camera>();
    }

    public void Invert()
    {
        if (_camera != null) {
            invert = !invert;
            Matrix4x4 mat = _camera.projectionMatrix;
            // Each call flips the mirror again, so two calls restore the original matrix.
            mat *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
            _camera.projectionMatrix = mat;
        }
    }

    void OnPreRender()
    {
        if (invert && _camera != null && _camera.enabled == true)
            GL.invertCulling = true;
    }

    void OnPostRender()
    {
        if (_camera.enabled == true)
            GL.invertCulling = false;
    }
}
