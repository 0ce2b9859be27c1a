/*
 * Draws an on-screen button, a tenth of the screen tall, that calls SetShaders(true) when clicked.
 */
using Performance;
using UnityEngine;

public class GUISetShaders : MonoBehaviour {

    void Start() {

    }

    void OnGUI() {
        if (GUILayout.Button("SET SHADER",  GUILayout.Height(Screen.height/10f))) 
        {
            DevicePerformance.Instance.SetShaders(true);
        }
    }
}
