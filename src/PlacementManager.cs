/*
 * Positions transforms against the edges of an orthographic camera's view. The camera comes from
 * DragObserver when one exists, otherwise Camera.main. Screen proportions always treat the longer
 * side as width and the shorter as height. GetScreenEdgePosition turns an edge into a direction of
 * -1, 0 or 1 per axis. For each nonzero axis it places the object's bounds flush against that
 * side, inside or outside the view, with a margin, and SetScreenEdgePosition writes the result to
 * the transform. The singleton, created on first access, relays DragObserver's InstanceLoaded
 * event as CameraLoaded.
 */
using System;
using ParkingGame.Cameras;
using UnityEngine;

public class PlacementManager
{
    Vector2 screenWorldSize;

    static PlacementManager instance;

    public static PlacementManager Instance => instance ?? (instance = new PlacementManager());

    public Camera Cam {
        get {
            if (DragObserver.Instance != null)
            {
                return DragObserver.Instance.Cam;
            }

            return Camera.main;
        }
    }
    
    /// <summary>
    /// Max and min make the ratio landscape whatever the orientation. For example, a 1080x1920
    /// screen gives width 1920 and height 1080.
    /// </summary>
    public static float ScreenWidth => Mathf.Max(Screen.width, Screen.height);
    public static float ScreenHeight => Mathf.Min(Screen.width, Screen.height);

    public Vector2 ScreenWorldSize {
        get {
            // Computed on first read and cached; a zero vector means not yet computed. For
            // example, orthographicSize 5 on 1920x1080 gives 10 high and about 17.78 wide. Later
            // camera changes do not update it.
            if (screenWorldSize == Vector2.zero)
            {
                screenWorldSize.y = Cam.orthographicSize * 2;
                screenWorldSize.x = screenWorldSize.y * ScreenWidth / ScreenHeight;
            }

            return screenWorldSize;
        }
    }

    private PlacementManager()
    {
        DragObserver.InstanceLoaded += HandleInstanceLoaded;
    }
    
    private void HandleInstanceLoaded()
    {
        OnCameraLoaded();
    }

    #region Transformating method

    /// <summary>
    /// Calculates the position based on the screen element and its size.
    /// </summary>
    /// <param name="screenEdgePosition">The screen edge position to calculate the target position</param>
    /// <param name="originPosition">The origin position of the transformation</param>
    /// <param name="bounds">The size of the element</param>
    /// <param name="margin">The target margin you wish to add to the position</param>

    public Vector3 GetScreenEdgePosition(
        ScreenEdgePosition screenEdgePosition,
        Transform transform,
        Vector3 originPosition,
        Bounds bounds,
        Vector2 margin,
        bool localPosition,
        bool insideScreen)
    {
        Vector2 fitDirection = GetRelativeDirection(screenEdgePosition);
        // Scaling the direction by itself gives 1 on each constrained axis and 0 elsewhere. The
        // offset therefore keeps the pivot-to-bounds-center distance only on those axes, and z
        // becomes 0 through the Vector2 conversion.
        Vector3 pivotOffset = Vector2.Scale(
            transform.position - bounds.center, Vector2.Scale(fitDirection,
                fitDirection));
        
        Vector3 newPosition = originPosition;
        
        // orthographicSize is half the view height, so height and width here are half-extents.
        float height = Cam.orthographicSize;
        float width = height * (ScreenWidth / ScreenHeight); 

        newPosition.x = SetupAxisPlacement(originPosition, margin, bounds.size,
            width,
            0, 
            fitDirection, localPosition, insideScreen);
        newPosition.y = SetupAxisPlacement(originPosition, margin, bounds.size, 
            height,
            1, 
            fitDirection, localPosition, insideScreen);
        
        return newPosition + pivotOffset;
    }
    #endregion

    public Vector3 SetScreenEdgePosition(ScreenEdgePosition screenEdgePosition, Transform transform, Bounds bounds,
        Vector2 margin, bool localPosition)
    {
        Vector3 origin = transform.position;

        if (localPosition)
        {
            origin = transform.localPosition;
        }
        
        // Placement from this method always keeps the element inside the view.
        Vector3 newPosition = GetScreenEdgePosition(screenEdgePosition, transform, origin, bounds, margin, localPosition, true);
        
        if(localPosition)
        {
            transform.localPosition = newPosition;
        }
        else
        {
            transform.position = newPosition;
        }

        return newPosition;
    }

    float SetupAxisPlacement(Vector3 originPosition, Vector2 margin, Vector2 size, float halfScreenExtent, int axis, Vector2 direction, bool localPosition, bool insideScreen)
    {
        float axisPosition = originPosition[axis];
        var axisMargin = margin[axis];
        // An axis with direction 0 keeps the origin's coordinate.
        if (direction[axis] != 0)
        {
            // For example, half-extent 5, size 2 and margin 0.5 give 3.5 from the base inside the
            // view, or 6.5 outside it.
            float worldSize = insideScreen ? halfScreenExtent - (size[axis] / 2 + axisMargin) : halfScreenExtent + (size[axis] / 2 + axisMargin);
            axisPosition = CalculateBasePosition(localPosition)[axis] + direction[axis] * worldSize;
        }

        return axisPosition;
    }

    /// <summary>
    /// For local positions the base is the parent-space origin instead of the camera's position.
    /// </summary>
    Vector3 CalculateBasePosition(bool localPosition)
    {
        Vector3 basePosition = Cam.transform.position;
        if (localPosition)
        {
            basePosition = Vector3.zero;
        }

        return basePosition;
    }

    public Vector3 TransformPoint(Vector3 localPosition)
    {
        return Cam.transform.TransformPoint(localPosition);
    }

    public Vector2 GetRelativeDirection(ScreenEdgePosition screenEdgePosition)
    {
        // Values not listed return a zero vector, which leaves both axes unchanged.
        var result = Vector2.zero;
        
        switch (screenEdgePosition)
        {
            case ScreenEdgePosition.TopLeft:
                result.x = -1;
                result.y = 1;
                break;
            case ScreenEdgePosition.TopRight:
                result.x = 1;
                result.y = 1;
                break;
            case ScreenEdgePosition.BottomLeft:
                result.x = -1;
                result.y = -1;
                break;
            case ScreenEdgePosition.BottomRight:
                result.x = 1;
                result.y = -1;
                break;
            case ScreenEdgePosition.Top:
                result.x = 0;
                result.y = 1;
                break;
            case ScreenEdgePosition.Bottom:
                result.x = 0;
                result.y = -1;
                break;
            case ScreenEdgePosition.Left:
                result.x = -1;
                result.y = 0;
                break;
            case ScreenEdgePosition.Right:
                result.x = 1;
                result.y = 0;
                break;
        }

        return result;
    }

    public ScreenEdgePosition GetOppositeEdge(ScreenEdgePosition edge)
    {
        switch (edge)
        {
            case ScreenEdgePosition.TopLeft:
                return ScreenEdgePosition.BottomRight;
            case ScreenEdgePosition.TopRight:
                return ScreenEdgePosition.BottomLeft;
            case ScreenEdgePosition.BottomLeft:
                return ScreenEdgePosition.TopRight;
            case ScreenEdgePosition.BottomRight:
                return ScreenEdgePosition.TopLeft;
            case ScreenEdgePosition.Top:
                return ScreenEdgePosition.Bottom;
            case ScreenEdgePosition.Bottom:
                return ScreenEdgePosition.Top;
            case ScreenEdgePosition.Left:
                return ScreenEdgePosition.Right;
            case ScreenEdgePosition.Right:
                return ScreenEdgePosition.Left;
            default:
                // Any value not listed returns -1 cast to the enum.
                return (ScreenEdgePosition) (-1);
        }
    }

    public event Action CameraLoaded;
    
    void OnCameraLoaded()
    {
        // Skips raising the event when nothing is subscribed.
        if (CameraLoaded != null)
        {
            CameraLoaded();
        }
    }
}
