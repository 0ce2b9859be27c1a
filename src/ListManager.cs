/*
 * Fills a SlideList with a ListElement added to each direct child, sorted by name, and can widen
 * the list's visible area to the screen. Widening needs the PlacementManager camera; if the camera
 * is not loaded at Init, the resize waits for CameraLoaded while the elements are still added at
 * once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListManager : MonoBehaviour
{
	protected List<ListElement> elements = new List<ListElement>();

	public bool matchListWidthToScreen = false;
	public float widthMargin = 0;

	public SlideList list;

	protected virtual void Start()
	{
		Init();
	}
	
	void OnDestroy()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}

	protected virtual void Init()
	{
		if(list == null)
		{
			return;
		}

		if(PlacementManager.Instance.Cam != null)
		{
			if(matchListWidthToScreen)
			{
				list.VisibleArea = MatchListSizeToScreen(list.VisibleArea);
			}
		}
		else
		{
			PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
		}
		
		CreateListElements();
		list.AddElementRange(elements);
	}
	
	void HandleCameraLoaded ()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		
		if(matchListWidthToScreen)
		{
			list.VisibleArea = MatchListSizeToScreen(list.VisibleArea);
		}
	}

	protected virtual void CreateListElements()
	{
		foreach (Transform child in transform)
		{
			elements.Add( child.gameObject.AddComponent<ListElement>() );
		}
		
		// Orders elements by GameObject name with string.CompareTo, so "Item10" comes before
		// "Item2".
		elements.Sort( delegate(ListElement a, ListElement b) {return a.name.CompareTo(b.name);} );
	}

	protected virtual void ClearList()
	{
		elements.Clear();
		list.ClearList();
	}
	
	protected virtual Vector2 MatchListSizeToScreen(Vector2 listSize)
	{		
		float screenAspect = PlacementManager.ScreenWidth/PlacementManager.ScreenHeight;		
		// Width is the camera's full view width less a margin on each side; e.g. orthographicSize
		// 5 at a 16:9 aspect gives 5 × 1.78 × 2 ≈ 17.8, and a widthMargin of 0.5 leaves ≈ 16.8.
		listSize.x = PlacementManager.Instance.Cam.orthographicSize * screenAspect * 2f - widthMargin*2f;
		Debug.Log(listSize.x);
		return listSize;
	}
}
