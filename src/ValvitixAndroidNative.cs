/*
 * Bridges sharing, clipboard and web page calls to native Android code. Instance finds an existing
 * component or creates a new object for it, and keeps it across scene loads. Awake names the
 * object and calls Initialize, which fetches the native plugin instance only when running on
 * Android. The sharing and clipboard methods pass their arguments to that plugin by method name,
 * with images sent as base64 PNG text. LoadURL reaches the native side through the current
 * activity instead.
 */
using UnityEngine;

public class ValvitixAndroidNative : MonoBehaviour
{
    private AndroidJavaObject _plugin;

    private static ValvitixAndroidNative _instance;

    public static ValvitixAndroidNative Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ValvitixAndroidNative>();

                if (_instance == null)
                {
                    _instance = new GameObject("ValvitixAndroidNative").AddComponent<ValvitixAndroidNative>();
                }
                // Applied to found and created instances alike, so scene changes keep the
                // singleton.
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    public void Initialize()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass mainActivityClass = new AndroidJavaClass("com.tes.aidemandroidnative.MainActivity"))
            {
                // This is the only place _plugin is set, so on other platforms it stays null for
                // the calls below.
                _plugin = mainActivityClass.CallStatic<AndroidJavaObject>("Instance");
            }
        }
    }

    public void LoadURL(string url)
    {
        // Does not use _plugin; it builds the Java classes on each call and passes the current
        // activity along with the address.
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass webViewPluginClass = new AndroidJavaClass("com.valvitix.webview.WebViewUnityPlugin");
        webViewPluginClass.CallStatic("Call", new object[]{currentActivity, url});
    }

    void Awake()
    {
        name = this.GetType().ToString();
        DontDestroyOnLoad(this);
        Initialize();
    }

    public void OpenSharePanel(string msg, string subject, string panelTitle = "Sharing")
    {
        // The native side receives subject, message and title in that order, which differs from
        // this method's parameter order.
        _plugin.Call("shareText", new object[] { 
            subject,
            msg,
            panelTitle
        });

    }
    public void OpenSharePanel(string msg, string subject, Texture2D tex, string panelTitle = "Sharing")
    {
        // The texture is encoded to PNG and sent as base64 text placed after the title.
        byte[] bytes = tex.EncodeToPNG();
        string base64 = System.Convert.ToBase64String(bytes);
        _plugin.Call("shareTextAndPicture", new object[] { 
            subject,
            msg,
            panelTitle,
            base64
        });
    }

    public void ShareWithWhatsApp(string msg)
    {
        _plugin.Call("shareViaWhatsApp", new object[] { 
            msg
        });
    }

    public void ShareWithSMS(string msg)
    {
        _plugin.Call("shareViaSMS", new object[] { 
            msg
        });
    }

    public void CopyToClippboard(string msg)
    {
        _plugin.Call("copyToClipboard", new object[] { 
            msg
        });
    }

    public void ShareByFacebook(string msg, string subject, Texture2D tex, string panelTitle = "Sharing")
    {
        var bytes = tex.EncodeToPNG();
        var base64 = System.Convert.ToBase64String(bytes);
        _plugin.Call("ShowTweetComposer", msg, base64, "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
    }

}
