/*
 * Event dispatcher whose GameObject persists across scene loads through DontDestroyOnLoad in
 * Awake.
 */
using UnionAssets.FLE;
using UnityEngine;

public class AsyncTask : EventDispatcher
{
	private void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}
}
