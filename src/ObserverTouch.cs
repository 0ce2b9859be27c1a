using UnityEngine;

/// <summary>
/// One finger (or the mouse) followed by DragObserver from touch down on an ObserverCollider until it
/// ends. Positions are in screen pixels and in the GUI camera's world space.
/// </summary>
public class ObserverTouch
{
	public int fingerId;

	public Vector3 position;

	public Vector3 worldPosition;

	public Vector3 startWorldPosition;

	public Vector3 deltaWorldPosition;

	public Collider touchCollider;

	public bool multiTouch;
}
