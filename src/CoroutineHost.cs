/*
 * Gives code that is not a MonoBehaviour a hidden singleton object on which to start and stop
 * coroutines, and relays the application pause callback to the static ApplicationPause action.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoroutineHost : MonoBehaviourSingleton<CoroutineHost>
{
	public static Action<bool> ApplicationPause;

	private void Awake()
	{
		this.hideFlags = HideFlags.HideInHierarchy;
	}

	private void OnApplicationPause(bool pause)
	{
		if (ApplicationPause != null)
		{
			ApplicationPause(pause);
		}
	}

	#region Public

	public static Coroutine HostCoroutine(IEnumerator routine)
	{
		// When no instance is available, nothing starts and null is returned.
		if (CoroutineHost.Instance != null) 
		{
			return CoroutineHost.Instance.StartCoroutine(routine);
		}
		return null;
	}

	public static void StopHostedCoroutines()
	{
		if (CoroutineHost.Instance != null)
		{
			CoroutineHost.Instance.StopAllCoroutines();
		}
	}

	public static void StopHostedCoroutine(IEnumerator routine)
	{
		if (CoroutineHost.Instance != null)
		{
			CoroutineHost.Instance.StopCoroutine(routine);
		}
	}
	#endregion
}
