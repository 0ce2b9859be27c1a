/*
 * Turns global fog off only while the attached camera renders, then restores whatever fog setting
 * the scene had before.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DisableFogPerCamera : MonoBehaviour
{
    bool revertFogState;

    void OnPreRender()
    {
        revertFogState = RenderSettings.fog;
        RenderSettings.fog = false;
    }
    
    void OnPostRender()
    {
        RenderSettings.fog = revertFogState;
    }
}
