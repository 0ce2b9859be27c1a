/*
 * Draws two debug buttons at screen x = 500; pressing the second writes a log line.
 */
using UnityEngine;

public class TestPMNativeUtils : MonoBehaviour
{
    void OnGUI()
    {
        if (GUI.Button(new Rect(500,10, 100, 50), "Get App Version"))
        {

        }

        if (GUI.Button(new Rect(500, 70, 100, 50), "Get Plist"))
        {          
            Debug.Log("Plist content: ");
        }
    }
}
