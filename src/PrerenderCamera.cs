/*
 * Renders the attached camera once at startup, then immediately destroys its own GameObject.
 */
using UnityEngine;

public class PrerenderCamera : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Camera camera = GetComponent<Camera>();
        if (camera != null)
        {
            camera.Render();
        }
        DestroyImmediate(gameObject);
    }
}
