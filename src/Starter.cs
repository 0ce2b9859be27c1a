/*
 * Shows an ENGINE button; each click toggles the static engine flag.
 */
using UnityEngine;

public class Starter : MonoBehaviour
{
    public static bool engine;

    void Start() {
    
    }

    void OnGUI() {
        if (GUILayout.Button("ENGINE"))
        {
            engine = !engine;
        }
    }
}
