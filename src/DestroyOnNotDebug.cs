using UnityEngine;

public class DestroyOnNotDebug : MonoBehaviour
{
	void Start ()
	{
	}
}
