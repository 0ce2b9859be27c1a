using UnityEngine;

public class ShowWithInternetReady : MonoBehaviour 
{
	public bool showWithInternetReady;
	
	void Start () 
	{
	}
}
