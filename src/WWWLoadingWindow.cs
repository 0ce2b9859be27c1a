/*
 * IMGUI panel that edits a car name, defaulting to "truck01", and an AutoLoad toggle. Their sizes
 * come from the inherited style's buttonSize.
 */
using UnityEngine;

public class WWWLoadingWindow : OnGUIWindow
{
	string carName = "truck01";
	bool autoLoad = true;
	
	void UnityCarPanel ()
	{
		GUILayout.BeginHorizontal();

		GUILayout.BeginVertical();
		// Assigning the return values back keeps user edits in the fields across GUI passes.
		carName = GUILayout.TextField(carName, GUILayout.Width(style.buttonSize.x), GUILayout.Height(style.buttonSize.y));
		autoLoad = GUILayout.Toggle (autoLoad, "AutoLoad", GUILayout.Width(style.buttonSize.x));
		GUILayout.EndVertical();

		GUILayout.EndHorizontal();
	}
}
