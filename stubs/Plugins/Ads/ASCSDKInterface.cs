// Stand-in for the channel ad SDK: no ad is ever available, a video ad that is asked for reports FAILED on the next frame, and the exit dialog is never confirmed.
using System;
using System.Collections;
using UnityEngine;

public class ASCSDKInterface : MonoBehaviour
{
	static ASCSDKInterface instance;

	public Action<CallBackStatus> OnVideoCallBack;

	public static ASCSDKInterface Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject holder = new GameObject("ASCSDKInterface");
				DontDestroyOnLoad(holder);
				instance = holder.AddComponent<ASCSDKInterface>();
			}
			return instance;
		}
	}

	public void Init()
	{
	}

	public bool GetVideoFlag()
	{
		return false;
	}

	/// <summary>
	/// No video is shown: OnVideoCallBack, as set by then, gets FAILED on the next frame.
	/// </summary>
	public void ShowVideo()
	{
		StartCoroutine(ReportVideoFailed());
	}

	IEnumerator ReportVideoFailed()
	{
		yield return null;
		if (OnVideoCallBack != null)
		{
			OnVideoCallBack(CallBackStatus.FAILED);
		}
	}

	/// <summary>
	/// The channel has no exit dialog of its own.
	/// </summary>
	public bool IsSupportExit()
	{
		return false;
	}

	/// <summary>
	/// The channel's exit confirmation dialog: none is shown and it is never confirmed, so nothing quits.
	/// </summary>
	public void SDKExit()
	{
		Debug.Log("ASCSDKInterface: exit dialog asked for");
	}
}
