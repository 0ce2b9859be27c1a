/*
 * Provides three shared text styles through static properties: yellow for warnings, red for errors
 * and white for normal text. The static readonly instance builds them once, so every caller
 * receives the same GUIStyle objects, and a change made to one is seen by all callers.
 */
using UnityEngine;


public class GUIStyles
{
	private GUIStyle warningText;
	private GUIStyle errorText;
	private GUIStyle normalText;

	
	public static GUIStyle WarningText
	{
		get { return instance.warningText; }
	}
	public static GUIStyle ErrorText
	{
		get { return instance.errorText; }
	}
	public static GUIStyle NormalText
	{
		get { return instance.normalText; }
	}

	
	private GUIStyles()
	{
		warningText = new GUIStyle(GUIStyle.none);
		warningText.normal.textColor = Color.yellow;
		
		errorText = new GUIStyle(GUIStyle.none);
		errorText.normal.textColor = Color.red;
		
		normalText = new GUIStyle(GUIStyle.none);
		normalText.normal.textColor = Color.white;
	}
	
	
	protected static readonly GUIStyles instance = new GUIStyles();
}
