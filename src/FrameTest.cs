/*
 * Spawns a copy of the assigned frame at start and sets its size to 2 on every axis.
 */
using UnityEngine;

public class FrameTest : MonoBehaviour
{
    public FrameVisual frame;

    private void Start()
    {
        FrameVisual f = Instantiate(frame);
        f.Size = Vector3.one * 2;
    }

    private void Update()
    {
        
    }
}
