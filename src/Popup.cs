/*
 * Immediate-mode GUI dropdown. A mouse down inside position opens a one-column selection grid of
 * the entries, and the next mouse up closes it and returns true.
 */
using UnityEngine;

public class Popup
{
	static int popupListHash = "PopupList".GetHashCode();
	
	public static bool List (Rect position, ref bool showList, ref int listEntry, string[] listContent) {
		
		int controlID = GUIUtility.GetControlID (popupListHash, FocusType.Passive);
		bool done = false;
		
		switch (Event.current.GetTypeForControl (controlID))
		{
			case EventType.MouseDown:
				
				if (position.Contains (Event.current.mousePosition))
				{
					GUIUtility.hotControl = controlID;
					showList = true;
				}
				
				break;
			
			case EventType.MouseUp:
				
				if (showList)
				{
					done = true;
				}
				
				break;
		}
		
		// listEntry must be a valid index into listContent, or this line throws.
		GUI.Label (position, listContent[listEntry]);
		
		if (showList)
		{
			// The list height is (row height + 20) times the entry count; e.g. a rect 20 high with
			// 3 entries gives a list 120 high.
			Rect listRect = new Rect (position.x, position.y, position.width, (position.height + 20.0f) * listContent.Length);

			GUI.Box (listRect, "");            
			listEntry = GUI.SelectionGrid (listRect, listEntry, listContent, 1);
		}
		
		if (done)
		{
			showList = false;
		}
		
		return done;
	}
}
