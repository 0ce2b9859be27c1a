/*
 * Places an object against a screen edge through the placement manager once a camera is available.
 * Placement happens either right away in Start or later through the manager's camera-loaded event.
 * Bounds come from the collider or from the whole object. After placement, WasPlaced is set and
 * ElementPlaced is raised for listeners.
 */
using UnityEngine;
using ParkingGame;

public class CorneredElement : StoringMonoBehaviour
{
    public ScreenEdgePosition screenEdgePosition;
	public Vector2 margin;
	public bool placeByCollider;
    public bool ignoreObjectSize;
	public bool setLocalPosition;
    public bool WasPlaced { get; private set;}
    private Bounds bounds;

	#region Callbacks

	void Start()
	{
        if (PlacementManager.Instance.Cam != null)
        {
            PlaceOnEdge();
        }
        else
        {
            PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
        }
	}
	
	void OnDestroy()
	{
        // Removing a handler that was never added has no effect, so this runs whether or not
        // placement was deferred.
        PlacementManager.Instance.CameraLoaded-= HandleCameraLoaded;
	}

    void CalculateBounds()
	{
		if (placeByCollider)
		{
			bounds = collider.bounds;
		}
		else
		{
            bounds = ParkingGame.Util.CalculateObjectBounds(gameObject);
        }
	}

    void HandleCameraLoaded()
    {
        // Unsubscribes first, so this event places the element at most once.
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
        PlaceOnEdge();
    }

	#endregion

	#region Logic & Setup

    public void PlaceOnEdge()
    {
        CalculateBounds();
        // Bounds must be computed first, because the manager uses them together with the margin to
        // fit the object inside the screen edge.
        PlacementManager.Instance.SetScreenEdgePosition(screenEdgePosition, transform, bounds, margin, setLocalPosition);
        WasPlaced = true;
        OnElementPlaced();
    }

    public event System.Action ElementPlaced;

    void OnElementPlaced()
    {
        if (ElementPlaced != null)
        {
            ElementPlaced();
        }
    }

    #endregion

}
