/*
 * On Android, gets a singleton object from a Java plugin class at Start and calls its init;
 * strings passed to installedApps are only logged.
 */
using UnityEngine;

public class DiscoverApps : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; it stays null off Android, so the init call below is skipped there.
    /// </summary>
    public static AndroidJavaObject discoverAppsPlugin;

    private void Start()
    {
        init();
    }

    void Update()
    {

    }

    public static void init()
    {
        //only runs on android platform
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("DiscoverApps before getting instance");
            using (var discoverAppsClass = new AndroidJavaClass("com.ar.discoveringapponphone.DiscoverApps"))
            {
                discoverAppsPlugin = discoverAppsClass.CallStatic<AndroidJavaObject>("instance");
            }
        }
        if (discoverAppsPlugin != null)
        {
            discoverAppsPlugin.Call("init");
        }
    }


    /// <summary>
    /// Logs the string it receives, unchanged.
    /// </summary>
    public void installedApps(string parameter)
    {
        Debug.Log("Received appData: " + parameter);
    }
}
