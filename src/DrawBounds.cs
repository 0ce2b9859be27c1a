using UnityEngine;

/// <summary>
/// Draws the given bounds, placed at this object's position, as a gizmo.
/// </summary>
public class DrawBounds : MonoBehaviour
{
	public Bounds bounds;
	public Color gizmoColorBase = new Color(1, 1, 1, 0.5f);

	public void OnDrawGizmos()
	{
		ParkingGame.Util.DrawBounds(new Bounds(transform.position + bounds.center, bounds.size), gizmoColorBase);
	}
}
