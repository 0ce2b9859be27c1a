/*
 * Each frame, Update feeds touches to HandleTouch, or the left mouse button as finger 0 when no
 * touch is down. HandleTouch keeps per-finger state in three parallel arrays indexed by fingerId:
 * the touch, its target ObserverCollider and whether it has moved. A touch starts only on a hit
 * collider that carries an enabled ObserverCollider. Moves and the end then go to that same
 * target, unless cancelOnExitCollider turns leaving the first collider into a cancel. ClearTouch
 * must empty all three slots together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton on the GUI camera. Follows touches (and the mouse as finger 0), raycasts each new one
/// through the GUI camera and hands it to the ObserverCollider it hits until the touch ends.
/// </summary>
public class DragObserver : MonoBehaviour
{
	public delegate void MultiTouchDelegate(ObserverMultiTouchPMGUI multiTouch);

	public const int MaxTouchCount = 10;

	public static DragObserver Instance { get; private set; }

	/// <summary>
	/// While set, new touches reach no collider.
	/// </summary>
	public static bool BlockTouches;

	public static event Action InstanceLoaded;

	public Camera Cam;

	public Text Carname;

	public string[] CarName;

	public GameObject[] lockImage;

	/// <summary>
	/// Slot i holds the touch for fingerId i, or null when that finger is free; touchTargets and
	/// touchMoving share the same index.
	/// </summary>
	public ObserverTouch[] Touches = new ObserverTouch[MaxTouchCount];

	private ObserverCollider[] touchTargets = new ObserverCollider[MaxTouchCount];

	private bool[] touchMoving = new bool[MaxTouchCount];

	private void Awake()
	{
		Instance = this;
		if (Cam == null)
		{
			Cam = GetComponent<Camera>();
		}
		if (Cam == null)
		{
			Cam = Camera.main;
		}
		if (InstanceLoaded != null)
		{
			InstanceLoaded();
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			Touch[] touches = Input.touches;
			for (int i = 0; i < touches.Length; i++)
			{
				HandleTouch(touches[i].fingerId, touches[i].position, touches[i].phase);
			}
		}
		else if (Input.GetMouseButtonDown(0))
		{
			// Mouse input stands in for finger 0 only in frames with no touches. Press, release
			// and hold are tested in that order, so each frame yields one phase.
			HandleTouch(0, Input.mousePosition, TouchPhase.Began);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			HandleTouch(0, Input.mousePosition, TouchPhase.Ended);
		}
		else if (Input.GetMouseButton(0))
		{
			HandleTouch(0, Input.mousePosition, TouchPhase.Moved);
		}
	}

	/// <summary>
	/// Cancels every touch in progress on its collider.
	/// </summary>
	public void EndAllTouches()
	{
		for (int i = 0; i < MaxTouchCount; i++)
		{
			if (Touches[i] != null)
			{
				CancelTouch(i);
			}
		}
	}

	private void HandleTouch(int fingerId, Vector3 screenPosition, TouchPhase phase)
	{
		// Negative finger ids and ids of MaxTouchCount or more have no slot and are dropped.
		if (fingerId < 0 || fingerId >= MaxTouchCount)
		{
			return;
		}
		switch (phase)
		{
		case TouchPhase.Began:
			BeginTouch(fingerId, screenPosition);
			break;
		case TouchPhase.Moved:
		// Stationary is handled like Moved; MoveTouch returns early when the position is
		// unchanged, so no callbacks fire.
		case TouchPhase.Stationary:
			MoveTouch(fingerId, screenPosition);
			break;
		case TouchPhase.Ended:
			EndTouch(fingerId, screenPosition);
			break;
		case TouchPhase.Canceled:
			if (Touches[fingerId] != null)
			{
				CancelTouch(fingerId);
			}
			break;
		}
	}

	private void BeginTouch(int fingerId, Vector3 screenPosition)
	{
		// A Began on a finger already tracked cancels the old touch first, so a target never sees
		// two downs without an end.
		if (Touches[fingerId] != null)
		{
			CancelTouch(fingerId);
		}
		// A blocked touch still cancels a previous touch above but starts no new one.
		if (BlockTouches || Cam == null)
		{
			return;
		}
		Collider hitCollider = RaycastCollider(screenPosition);
		if (hitCollider == null)
		{
			return;
		}
		ObserverCollider target = hitCollider.GetComponent<ObserverCollider>();
		// A hit collider with no ObserverCollider, or a disabled one, takes the touch with nothing
		// tracked.
		if (target == null || !target.enabled)
		{
			return;
		}
		ObserverTouch touch = new ObserverTouch();
		touch.fingerId = fingerId;
		touch.position = screenPosition;
		touch.worldPosition = ScreenToWorld(screenPosition);
		// Start and current world positions begin equal with a zero delta, so the first move's
		// delta is measured from the touch point.
		touch.startWorldPosition = touch.worldPosition;
		touch.deltaWorldPosition = Vector3.zero;
		touch.touchCollider = hitCollider;
		// State is stored before OnTouchDown, so a handler that calls EndAllTouches finds and
		// cancels this touch too.
		Touches[fingerId] = touch;
		touchTargets[fingerId] = target;
		touchMoving[fingerId] = false;
		target.OnTouchDown(touch);
	}

	private void MoveTouch(int fingerId, Vector3 screenPosition)
	{
		ObserverTouch touch = Touches[fingerId];
		// Untracked fingers and unchanged positions are ignored.
		if (touch == null || touch.position == screenPosition)
		{
			return;
		}
		// The position is updated before the exit test, so a cancel reports where the finger left.
		UpdatePosition(touch, screenPosition);
		ObserverCollider target = touchTargets[fingerId];
		// A destroyed target compares equal to null under Unity's object equality, so its touch is
		// dropped without a callback.
		if (target == null)
		{
			ClearTouch(fingerId);
			return;
		}
		if (target.cancelOnExitCollider && RaycastCollider(screenPosition) != touch.touchCollider)
		{
			CancelTouch(fingerId);
			return;
		}
		// OnBeginMove fires once, on the first real move, before the first OnMoving.
		if (!touchMoving[fingerId])
		{
			touchMoving[fingerId] = true;
			target.OnBeginMove(touch);
		}
		target.OnMoving(touch);
	}

	private void EndTouch(int fingerId, Vector3 screenPosition)
	{
		ObserverTouch touch = Touches[fingerId];
		if (touch == null)
		{
			return;
		}
		if (touch.position != screenPosition)
		{
			UpdatePosition(touch, screenPosition);
		}
		ObserverCollider target = touchTargets[fingerId];
		bool moving = touchMoving[fingerId];
		// Slots are cleared before any callback, so callbacks already see this finger as free.
		ClearTouch(fingerId);
		if (target == null)
		{
			return;
		}
		// A dragged touch gets OnEndMove before its up or cancel.
		if (moving)
		{
			target.OnEndMove(touch);
		}
		// With cancelOnExitCollider, a release over another collider or over nothing counts as a
		// cancel.
		if (target.cancelOnExitCollider && RaycastCollider(screenPosition) != touch.touchCollider)
		{
			target.OnTouchCancel(touch);
		}
		else
		{
			target.OnTouchUp(touch);
		}
	}

	private void CancelTouch(int fingerId)
	{
		ObserverTouch touch = Touches[fingerId];
		ObserverCollider target = touchTargets[fingerId];
		ClearTouch(fingerId);
		if (target != null)
		{
			target.OnTouchCancel(touch);
		}
	}

	private void ClearTouch(int fingerId)
	{
		Touches[fingerId] = null;
		touchTargets[fingerId] = null;
		touchMoving[fingerId] = false;
	}

	private void UpdatePosition(ObserverTouch touch, Vector3 screenPosition)
	{
		Vector3 worldPosition = ScreenToWorld(screenPosition);
		// The delta is measured against the last reported position, not the start; moving from x 2
		// to x 5 gives a delta of 3.
		touch.deltaWorldPosition = worldPosition - touch.worldPosition;
		touch.worldPosition = worldPosition;
		touch.position = screenPosition;
	}

	private Vector3 ScreenToWorld(Vector3 screenPosition)
	{
		if (Cam == null)
		{
			return screenPosition;
		}
		// With z 0 the point lies in the camera's own plane, which follows the touch only for an
		// orthographic camera.
		return Cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
	}

	private Collider RaycastCollider(Vector3 screenPosition)
	{
		if (Cam == null)
		{
			return null;
		}
		RaycastHit hit;
		// Only layers in the camera's culling mask are hit, with no distance limit, and the
		// nearest collider is returned.
		if (Physics.Raycast(Cam.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, Cam.cullingMask))
		{
			return hit.collider;
		}
		return null;
	}
}
