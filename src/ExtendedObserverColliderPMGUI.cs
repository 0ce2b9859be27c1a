/*
 * When requirePreciseTap is set, this collider keeps small drags as taps and turns larger drags
 * into moves. Every check goes through IsGestureTap. IsGestureTap grows sqrDistance to the largest
 * squared distance the touch has moved from its start. OnTouchDown resets that distance and
 * isMoving. The first OnMoving past the threshold sets isMoving, begins a move on the base class
 * and cancels the touch. After that, moves pass through and the touch-up is dropped.
 */
using UnityEngine;
using ObserverColliderPMGUI = ObserverCollider;
using ObserverTouchPMGUI = ObserverTouch;

[AddComponentMenu("Animation2D/ExtendedObserverCollider")]
public class ExtendedObserverColliderPMGUI : ObserverColliderPMGUI
{
	public bool requirePreciseTap = true;

	private bool isMoving;

	/// <summary>
	/// Threshold in world units, compared squared: 5 becomes 25.
	/// </summary>
	private float movementDistanceClose = 5.0f;

	protected float sqrDistance;

	private Vector3 startWorldPosition;

	#region implemented abstract members of ObserverColliderPMGUI
	public override void OnTouchDown(ObserverTouchPMGUI touch)
	{
		sqrDistance = 0;
		isMoving = false;
		base.OnTouchDown(touch);
	}

	public override void OnTouchUp(ObserverTouchPMGUI touch)
	{
		if (IsGestureTap(touch) || !isMoving)
		{
			base.OnTouchUp(touch);
		}
	}

	public override void OnBeginMove(ObserverTouchPMGUI touch)
	{
		// While the touch is still within the threshold the begin-move is held back; OnMoving
		// begins it later, once the touch leaves the threshold.
		if (!requirePreciseTap || !IsGestureTap(touch))
		{
			base.OnBeginMove(touch);
		}
	}

	public override void OnMoving(ObserverTouchPMGUI touch)
	{
		if (requirePreciseTap)
		{
			if (!IsGestureTap(touch))
			{
				if (isMoving)
				{
					base.OnMoving(touch);
				}
				else
				{
					isMoving = true;
					// The begin-move is sent here because the OnBeginMove override filtered it out
					// while the touch was still close.
					base.OnBeginMove(touch);
					base.OnTouchCancel(touch);
				}
			}
		}
		else
		{
			base.OnMoving(touch);
		}
	}

	public override void OnEndMove(ObserverTouchPMGUI touch)
	{
		if (!requirePreciseTap || !IsGestureTap(touch))
		{
			base.OnEndMove(touch);
		}
	}

	void MeasureDistance(ObserverTouchPMGUI touch)
	{
		if (requirePreciseTap)
		{
			// Keeping the maximum means a touch that strays and comes back is still not a tap.
			sqrDistance = Mathf.Max(sqrDistance, (touch.worldPosition - touch.startWorldPosition).sqrMagnitude);
		}
	}

	protected bool IsGestureTap(ObserverTouchPMGUI touch)
	{
		if (!requirePreciseTap)
		{
			return true;
		}
		MeasureDistance(touch);
		// Example: the touch moves 3 units, then 6, then back to 1. The stored value is 36, and 36
		// is at least 25, so the touch stays a move.
		if (sqrDistance < movementDistanceClose * movementDistanceClose)
			return true;
		return false;
	}
	#endregion
}
