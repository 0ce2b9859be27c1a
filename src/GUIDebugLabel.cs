/*
 * Every GUI pass draws the shared static labelContent, so any code can set one debug line.
 */
using UnityEngine;

public class GUIDebugLabel : MonoBehaviour
{
    public static string labelContent;

    void OnGUI()
    {
        GUILayout.Label(labelContent);
    }
}
