/*
 * A lazily created singleton that places transforms against the edges of an orthographic camera's
 * view, using DragObserver's camera when there is one and Camera.main otherwise.
 * GetScreenEdgePosition turns an edge into a direction vector. For each axis that direction points
 * along, it puts the position at the camera centre (or the local origin) plus half the view, minus
 * half the bounds and the margin. Any other axis keeps its coordinate. SetScreenEdgePosition
 * writes the result to the transform. With insideScreen false, the object is placed just beyond
 * the edge instead.
 */
using UnityEngine;
using DragObserverPMGUI = DragObserver;


public class PlacementManagerPMGUI
{
    private Vector2 screenWorldSize = Vector2.zero;
    private static PlacementManagerPMGUI instance;

    public static PlacementManagerPMGUI Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlacementManagerPMGUI();
            }

            return instance;
        }
    }


    public Camera Cam {
		get {
			if (DragObserverPMGUI.Instance != null) return DragObserverPMGUI.Instance.Cam;
			return Camera.main;
		}
	}

	public Vector2 ScreenWorldSize {
		get {
			// The size is computed once and cached. For example, orthographicSize 5 on a 1920x1080
			// screen gives a height of 10 and a width of 10 * 1920 / 1080 ≈ 17.78. Later changes
			// to the camera size or the resolution are not picked up.
			if (screenWorldSize == Vector2.zero) {
				screenWorldSize.y = Cam.orthographicSize * 2.0f;
				screenWorldSize.x = screenWorldSize.y * Screen.width / Screen.height;
			}
			
			return screenWorldSize;
		}
	}
	
	public Vector3 GetScreenEdgePosition(ScreenEdgePosition screenEdgePosition, Transform transform, Vector3 originPosition, Bounds bounds, Vector2 margin, bool localPosition, bool insideScreen) {
		Vector2 direction = GetRelativeDirection(screenEdgePosition);
		// This is the offset from the bounds centre to the transform's pivot. It is kept only on
		// axes whose direction is nonzero, because squaring turns -1 into 1. That way the bounds
		// line up with the edge rather than the pivot.
		Vector3 edgeOffset = Vector2.Scale(transform.position - bounds.center, Vector2.Scale(direction, direction));
		Vector3 position = originPosition;
		
		float halfHeight = Cam.orthographicSize;
		// The cast to float avoids integer division of the screen size.
		float halfWidth = halfHeight * ((float) Screen.width / Screen.height);

		position[0] = SetupAxisPlacement(originPosition, margin, bounds.size, halfWidth, 0, direction, localPosition, insideScreen);
		position[1] = SetupAxisPlacement(originPosition, margin, bounds.size, halfHeight, 1, direction, localPosition, insideScreen);
		
		return position + edgeOffset;
	}
	
	public Vector3 SetScreenEdgePosition(ScreenEdgePosition screenEdgePosition, Transform transform, Bounds bounds, Vector2 margin, bool localPosition) {
		Vector3 origin = transform.position;
		
		if (localPosition) origin = transform.localPosition;
		
		origin = GetScreenEdgePosition(screenEdgePosition, transform, origin, bounds, margin, localPosition, true);

		if (localPosition) {
			transform.localPosition = origin;
		} else {
			transform.position = origin;
		}
		
		return origin;
	}
	
	private float SetupAxisPlacement(Vector3 originPosition, Vector2 margin, Vector2 size, float halfExtent, int axis, Vector2 direction, bool localPosition, bool insideScreen) {
		// An axis whose direction is 0 keeps the original coordinate.
		float result = originPosition[axis];
        if (direction[axis] != 0)
        {
            // For example, halfExtent 5, size 2 and margin 0.5 give 5 - 1.5 = 3.5 inside the
            // screen, or 6.5 outside it. The result is then multiplied by the direction's ±1 and
            // added to the base.
            float posMod = halfExtent - (size[axis] / 2 + margin[axis]);
            if (!insideScreen)
            {
                posMod = halfExtent + (size[axis] / 2 + margin[axis]);
            }

            result = CalculateBasePosition(localPosition)[axis] + direction[axis] * posMod;
        }
		return result;
	}
	
	private Vector3 CalculateBasePosition(bool localPosition) {
		Vector3 position = Cam.transform.position;
		// In local mode, positions are measured from the local origin instead of the camera's
		// world position.
		if (localPosition) position = Vector3.zero;
		return position;
	}
	
	public Vector3 TransformPoint(Vector3 localPosition) {
		return Cam.transform.TransformPoint(localPosition);
	}

	public Vector2 GetRelativeDirection(ScreenEdgePosition screenEdgePosition) {
		Vector2 direction = Vector2.zero;
		
		// Any value not listed yields a zero direction, so GetScreenEdgePosition returns the
		// origin unchanged.
		switch (screenEdgePosition) {
		case ScreenEdgePosition.TopLeft:
			direction.x = -1.0f;
			direction.y = 1.0f;
			break;
		case ScreenEdgePosition.TopRight:
			direction.x = 1;
			direction.y = 1.0f;
			break;
		case ScreenEdgePosition.BottomLeft:
			direction.x = -1f;
			direction.y = - 1f;
			break;
		case ScreenEdgePosition.BottomRight:
			direction.x = 1f;
			direction.y = - 1f;
			break;
		case ScreenEdgePosition.Top:
			direction.x = 0;
			direction.y = 1.0f;
			break;
		case ScreenEdgePosition.Bottom:
			direction.x = 0;
			direction.y = -1;
			break;
		case ScreenEdgePosition.Left:
			direction.x = -1;
			direction.y = 0;
			break;
		case ScreenEdgePosition.Right:
			direction.x = 1;
			direction.y = 0;
			break;
		}
		
		return direction;
	}

	public ScreenEdgePosition GetOppositeEdge(ScreenEdgePosition edge) {
		switch (edge) {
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
			// An unknown edge returns -1 cast to the enum.
			return (ScreenEdgePosition)(-1);
		}
	}
}
