/*
 * Clips the planes of a SlideList's elements to a rectangle, either the list's visible area or its
 * box collider. Creating the clipping needs the camera. If PlacementManager has none yet, Init
 * waits for the CameraLoaded event. Planes of elements added in the meantime are held in
 * planeBuffer and handed to the exClipping component once Init creates it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListElementClipping : MonoBehaviour
{
    public ClipArea hideArea;
	public SlideList list;

	private exClipping clipping;
    /// <summary>
    /// Holds planes collected before the camera loads; Init adds them to the clipping and then
    /// empties the list.
    /// </summary>
    private List<exPlane> planeBuffer = new List<exPlane>();

    void Awake ()
	{
		if( list == null )
		{
			list = GetComponent<SlideList>();
		}
		if( PlacementManager.Instance.Cam != null )
		{
			Init();
		}
		else
		{
			// The handler unsubscribes itself, so Init runs at most once through this path.
			PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
			if( list )
			{
				list.ListVisibleAreaChanged -= HandleListListVisibleAreaChanged;
			}
		}
		if( list )
		{
			list.ElementAdded += HandleListElementAdded;
		}

	}

    void OnDestroy()
    {
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
    }
	
	void HandleCameraLoaded()
	{
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		Init();
	}
	void Init()
	{
		clipping = gameObject.AddComponent<exClipping>();

		switch( hideArea )
		{
			case ClipArea.ListVisibleArea:
				// Only this mode follows later resizes of the visible area; the collider mode
				// keeps the size it reads here.
				list.ListVisibleAreaChanged += HandleListListVisibleAreaChanged;

				clipping.offset = Vector2.zero;
				clipping.width = list.VisibleArea.x;
				clipping.height = list.VisibleArea.y;
				break;
			case ClipArea.ListCollider:
				Vector3 offset = list.BoxCol.center;
				offset.x = -offset.x;
				clipping.offset = offset;
				clipping.width = list.BoxCol.size.x;
				clipping.height = list.BoxCol.size.y;
				break;
		}

		for ( int i = 0; i < planeBuffer.Count; i++)
		{
			clipping.AddPlane( planeBuffer[i] );
		}
		planeBuffer.Clear();
	}

	void HandleListElementAdded ( ListElement obj )
	{
		// Passing true also collects planes on inactive children, so they are clipped once they
		// are shown.
		exPlane[] planes = obj.GetComponentsInChildren<exPlane>(true);
		if( PlacementManager.Instance.Cam != null )
		{
			if( planes != null )
			{
				for ( int i = 0; i < planes.Length; i++ )
				{
					clipping.AddPlane( planes[i] );
				}
			}
		}
		else
		{
			// The clipping component does not exist before Init, so the planes wait in the buffer.
			planeBuffer.AddRange( planes );
		}
	}

	void HandleListListVisibleAreaChanged (Vector2 obj)
	{
		clipping.width = obj.x;
		clipping.height = obj.y;
	}

    public enum ClipArea
    {
        ListVisibleArea,
        ListCollider
    }
}
