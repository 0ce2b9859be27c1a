/*
 * Shortens the attached camera's far clip plane to 1200 when the test slow-device flag is set, and
 * caps the application frame rate at 30 in every case.
 */
using UnityEngine;

public class CameraQualitySettings : MonoBehaviour
{
    public bool checkForTestSlowDevice;
	void Awake()
	{
	    if (IsDevideSlow())
	    {
	        gameObject.GetComponent<Camera>().farClipPlane = 1200;
	    }


        //================================
        //FPS SETTINGS
        Application.targetFrameRate = 30;
        //================================
		
	}
    private bool IsDevideSlow()
    {
        return checkForTestSlowDevice;
    }
}
