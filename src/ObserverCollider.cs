using UnityEngine;

/// <summary>
/// Receives the touches DragObserver raycasts onto this object's collider and raises them as events.
/// </summary>
public class ObserverCollider : MonoBehaviour
{
	public delegate void ObserverColliderTouchEventHandler(ObserverTouch touch);

	public event ObserverColliderTouchEventHandler TouchDown;
	public event ObserverColliderTouchEventHandler TouchUp;
	public event ObserverColliderTouchEventHandler TouchCancel;
	public event ObserverColliderTouchEventHandler BeginMove;
	public event ObserverColliderTouchEventHandler Moving;
	public event ObserverColliderTouchEventHandler EndMove;

	/// <summary>
	/// When set, a touch that leaves the collider is cancelled instead of ending with touch up.
	/// </summary>
	public bool cancelOnExitCollider = true;

	public virtual void OnTouchDown(ObserverTouch touch)
	{
		if (TouchDown != null)
		{
			TouchDown(touch);
		}
	}

	public virtual void OnTouchUp(ObserverTouch touch)
	{
		if (TouchUp != null)
		{
			TouchUp(touch);
		}
	}

	public virtual void OnTouchCancel(ObserverTouch touch)
	{
		if (TouchCancel != null)
		{
			TouchCancel(touch);
		}
	}

	public virtual void OnBeginMove(ObserverTouch touch)
	{
		if (BeginMove != null)
		{
			BeginMove(touch);
		}
	}

	public virtual void OnMoving(ObserverTouch touch)
	{
		if (Moving != null)
		{
			Moving(touch);
		}
	}

	public virtual void OnEndMove(ObserverTouch touch)
	{
		if (EndMove != null)
		{
			EndMove(touch);
		}
	}
}
