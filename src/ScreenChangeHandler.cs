/*
 * Detects screen resizes by comparing Screen.width and Screen.height each frame against the values
 * cached in Awake. On a change it raises ScreenSizeChanged and then ScreenSizeChangedForAnimation.
 * Subclasses can override the two virtual methods that raise them.
 */
using System;
using UnityEngine;

public class ScreenChangeHandler: MonoBehaviour {
	
	/// <summary>
	/// These are static Action fields, so they are shared by all instances, and assigning with =
	/// replaces earlier subscribers.
	/// </summary>
	public static Action ScreenSizeChanged;
	public static Action ScreenSizeChangedForAnimation;

	private int screenX;
	private int screenY;

	protected virtual void OnSizeChange(){
		if (ScreenSizeChanged!=null)ScreenSizeChanged();
	}
	protected virtual void ScreenSizeChangeForAnimation(){
		if (ScreenSizeChangedForAnimation!=null)ScreenSizeChangedForAnimation();
	}

	void Awake () {
		screenX=Screen.width;
		screenY=Screen.height;
	}

	// Update is called once per frame
	void Update () {
		// For example, rotating from 1920x1080 to 1080x1920 fires both callbacks once, after the
		// cached size is updated.
		if (screenX!=Screen.width || screenY!=Screen.height){
			screenX=Screen.width;
			screenY=Screen.height;
			OnSizeChange ();
			ScreenSizeChangeForAnimation();
		}
	}
}
