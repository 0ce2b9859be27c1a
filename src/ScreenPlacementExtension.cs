/*
 * Extension methods that move a GameObject or Transform to one of nine screen anchor points,
 * optionally inset by a pixel offset, through a given camera or Camera.main. All eight overloads
 * forward to DoScreenPlacement, which turns the anchor into a screen point and projects it into
 * world space at the target's current depth.
 */
using UnityEngine;

public static class ScreenPlacementExtension
{
	public static void ScreenPlacement(this GameObject target, ScreenPosition position)
	{
		DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
	}
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera)
	{
		DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
	}
	
    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge)
	{
		DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
	}
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
	{
		DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position)
	{
		DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera)
	{
		DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
	}
	
    public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge)
	{
		DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
	{
		DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
	}
	
	/// <summary>
	/// Screen coordinates start at the bottom-left, so Upper cases measure pixelsFromEdge.y down
	/// from Screen.height and Lower cases measure it up from zero.
	/// </summary>
	private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
	{
        Vector3 newPosition = Vector3.zero;
        var cameraPos = renderingCamera.transform.position;
		// The projection depth is the target's z minus the camera's z; for example, a camera at z
		// -10 and a target at z 2 give 12, so an unrotated camera looking along +z keeps the
		// target at z 2.
		var originDistanceFromCamera = 0 - cameraPos.z;
		var targetDistanceFromCamera = originDistanceFromCamera + target.position.z;
		
		switch(position)
		{
            case ScreenPosition.UpperLeft:
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
            case ScreenPosition.UpperMiddle:
			    // Screen.width/2 is integer division, so an odd width such as 1081 gives 540; the
			    // x offset shifts the point to the right of centre.
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2 + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
            case ScreenPosition.UpperRight:
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
			case ScreenPosition.Left:
			    // In the middle row the y offset moves the point below the vertical centre.
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height/2 - pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
            case ScreenPosition.Middle:	
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2 + pixelsFromEdge.x, Screen.height/2 - pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
			case ScreenPosition.Right:
			    // For Right cases pixelsFromEdge.x is measured inward from the right edge.
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height/2 - pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
            case ScreenPosition.LowerLeft:
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
            case ScreenPosition.LowerMiddle:
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width/2 + pixelsFromEdge.x, pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
            case ScreenPosition.LowerRight:
			    newPosition = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, targetDistanceFromCamera));
			    break;
		}
		
		// If position matches none of the nine cases, newPosition stays Vector3.zero and the
		// target is moved to the world origin.
		target.transform.position = newPosition;
	}
}
