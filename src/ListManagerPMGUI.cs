/*
 * Builds a slide list from this object's direct children. On Start each child gets a new list
 * element component, and the elements are added to the assigned list. When requested, the list's
 * visible width is first fitted to the screen. Init does nothing without a list.
 */
using UnityEngine;
using DragObserverPMGUI = DragObserver;
using ListElementPMGUI = ListElement;

public class ListManagerPMGUI : MonoBehaviour
{

	protected System.Collections.Generic.List<ListElementPMGUI> elements = 
		new System.Collections.Generic.List<ListElementPMGUI>();
	public bool matchListWidthToScreen = false;
	public float widthMargin = 0;
	public SlideListPMGUI list;

	// Fills the List with the children belonging to this Transform
	protected virtual void Start()
	{
		Init();
	}
	
	protected virtual void Init()
	{
		if(list != null)
		{
			if(matchListWidthToScreen)
			{
				list.VisibleArea = MatchListSizeToScreen(list.VisibleArea);
			}
			CreateListElements();
			foreach(ListElementPMGUI element in elements)
			{
				list.AddElement(element);
			}
		}
	}

	protected virtual void CreateListElements()
	{
		foreach(Transform t in transform)
		{
			elements.Add(t.gameObject.AddComponent<ListElementPMGUI>());
		}
	}
	
	protected virtual void ClearList()
	{
		elements.Clear();
		list.ClearList();
	}
	
	protected virtual Vector2 MatchListSizeToScreen(Vector2 listSize)
	{
		float ratio = ((float)Screen.width)/Screen.height;
		// Screen width in world units is twice the orthographic size times the aspect ratio. For
		// example, size 5 at 16:9 gives about 17.78, minus the margin on each side.
		listSize.x = ((2*DragObserverPMGUI.Instance.Cam.orthographicSize)*ratio)-(widthMargin*2);
		return listSize;
	}
}
