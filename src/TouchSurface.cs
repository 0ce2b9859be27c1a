/*
 * Base for components that react to touches on an ObserverCollider. Awake finds the collider on
 * this object or a child, and Start hooks all six touch events to virtual handlers that do nothing
 * until a subclass overrides them.
 */
using UnityEngine;

[RequireComponent(typeof(ObserverCollider))]
public abstract class TouchSurface : MonoBehaviour
{
	public ObserverCollider observerCollider;

	protected virtual void Awake()
	{
		if (observerCollider == null)
		{
			observerCollider = GetComponentCustom<ObserverCollider>();
		}
	}

	protected virtual void Start()
	{
		// Subscribing in Start means the collider from Awake or the Inspector is already in place.
		observerCollider.TouchUp += HandleColliderTouchUp;
		observerCollider.TouchDown += HandleColliderTouchDown;
		observerCollider.TouchCancel += HandleColliderTouchCancel;
		observerCollider.BeginMove += HandleColliderBeginMove;
		observerCollider.Moving += HandleColliderMoving;
		observerCollider.EndMove += HandleColliderEndMove;
	}

	private T GetComponentCustom<T>() where T : Component
	{
		T val = GetComponent<T>();
		if ((Component)val == null)
		{
			val = GetComponentInChildren<T>();
		}
		return val;
	}

	public virtual void HandleColliderTouchDown(ObserverTouch touch)
	{
	}

	public virtual void HandleColliderTouchUp(ObserverTouch touch)
	{
	}

	public virtual void HandleColliderBeginMove(ObserverTouch touch)
	{
	}

	public virtual void HandleColliderMoving(ObserverTouch touch)
	{
	}

	public virtual void HandleColliderEndMove(ObserverTouch touch)
	{
	}

	public virtual void HandleColliderTouchCancel(ObserverTouch touch)
	{
	}
}
