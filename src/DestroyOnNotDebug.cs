/*
 * Removes its game object in non-debug builds and keeps it only in debug builds.
 */
using UnityEngine;

public class DestroyOnNotDebug : MonoBehaviour
{
	void Start ()
	{
		if (!Debug.isDebugBuild) Destroy(gameObject);
	}
}
