/*
 * Init keeps this object alive across scene loads.
 */
using UnityEngine;

public class UnityFacebookSDKPlugin : MonoBehaviour
{
	public void Init()
	{
		GameObject.DontDestroyOnLoad(gameObject);
	}
}
