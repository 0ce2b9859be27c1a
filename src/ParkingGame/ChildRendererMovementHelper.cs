/*
 * Grounds an object by the union of all renderer bounds on it and its children, returning a y at
 * which the bottom of that union meets the road's y; without renderers or a road it returns the
 * current world y.
 */
using UnityEngine;

namespace ParkingGame
{
	public class ChildRendererMovementHelper : MovementHelper
	{
	    private Bounds rendererBounds;
	    protected Vector3 boundsOffset;

		protected virtual void CalculateBounds()
		{
			rendererBounds = new Bounds();
			foreach(var renderer in GetComponentsInChildren<Renderer>())
	        {
				if (rendererBounds == default(Bounds))
	            {
					rendererBounds = renderer.bounds;
	            }
				else
	            {
					rendererBounds.Encapsulate(renderer.bounds);
	            }
			}

			boundsOffset = transform.position - rendererBounds.center;
	    }

		

		protected override float CalculateGroundOffset()
		{
			CalculateBounds();
			if ((rendererBounds != new Bounds()) && (Road.Instance != null))
			{
				return Road.Instance.transform.position.y + 
					boundsOffset.y +
					rendererBounds.extents.y;
			}

			return transform.position.y;
		}
	}
}
