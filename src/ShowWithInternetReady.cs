/*
 * Keeps this object active only when internet reachability matches showWithInternetReady, checked
 * once at Start.
 */
using UnityEngine;

public class ShowWithInternetReady : MonoBehaviour 
{
	public bool showWithInternetReady;
	
	void Start () 
	{
		gameObject.SetActive((Application.internetReachability != NetworkReachability.NotReachable) == showWithInternetReady);
	}
}
