/*
 * Forwards a request's title, message, data and recipient to the static SendRequest method of a
 * fixed Android Java class through AN_ProxyPool.CallStatic.
 */
using UnityEngine;



public class AN_FBProxy : MonoBehaviour {

	private const string CLASS_NAME = "com.androidnative.features.social.fb.FBExtended";
    
	//--------------------------------------
	// Public Methods
	//--------------------------------------
 
    private static void  CallActivityFunction(string methodName, params object[] args) {
        AN_ProxyPool.CallStatic(CLASS_NAME, methodName, args);
   }


    /// <summary>
    /// The four strings reach the Java method in this order: title, messgae, data, to.
    /// </summary>
    public static void SendTrunRequest(string title,  string messgae, string data, string to) {
        CallActivityFunction("SendRequest",  title,  messgae, data, to);
    }

}
