/*
 * Runs a menu window's open and close transitions. The window is placed at the camera or
 * off-screen at a screen edge. Its own animation and its children's animations play in the order
 * animationMode sets. Each state change, from Opening to Open and from Closing to Closed, is
 * reported to MenuManagerPMGUI. isAnimatingMain and isAnimatingChildren track which part is still
 * running, and whichever finishes last completes the transition. While animating with
 * isLockingMenu set, touches are blocked through DragObserver.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DragObserverPMGUI = DragObserver;

public class MenuWindowPMGUI : MenuElementPMGUI
{
	public WindowPlacementData defaultPlacementData;
	public MenuAnimationMode animationMode;
	public bool isDefault;
	/// <summary>
	/// World z the window is moved to by SetDepth.
	/// </summary>
	public float guiZPosition;

	event Action ChildrenAnimationsFinished;

	public bool isLockingMenu = true;
	Vector3 offscreenPosition;
	Vector3 destinationPosition;
	bool isOffscreen;
	Camera cameraGUI;

	public bool IsAnimating { get; private set; }

	public MenuState CurrentMenuState { get; private set; }
	List<MenuElementPMGUI> childElements = new List<MenuElementPMGUI>();

	/// <summary>
	/// Children counted as done. The children's phase ends when this equals childElements.Count.
	/// </summary>
	int childAnimationCounter;
	bool isAnimatingMain;
	bool isAnimatingChildren;
	/// <summary>
	/// True when at least one child element has a playable animation.
	/// </summary>
	bool canAnimateChildren;

	/// <summary>
	/// When true, placement comes from the Move animation's frames instead of ResetPlacementEnabled
	/// or ResetPlacementDisabled.
	/// </summary>
	public bool IsAnimationMovementDefined
	{
		get { return IsAnimationPlayable && gameObjectAnimation.IsTypeDefined (AnimationDataPMGUI.AnimationType.Move); }
	}

	protected override void Awake()
	{
		base.Awake ();
		// Depth is set first. ResetPlacementEnabled then keeps that z, and SetupAnimation reads
		// it.
		SetDepth ();
		ResetPlacementEnabled ();
		SetupAnimation ();
		InitChildElements ();

		var bCollider = GetComponent<BoxCollider> ();

		if (bCollider != null)
		{
			// The box collider is stretched to the screen's world size.
			bCollider.size = PlacementManagerPMGUI.Instance.ScreenWorldSize;
		}

		// A window left open across a scene load is opened again so its placement is restored.
		SceneManager.sceneLoaded += SceneWasLoaded;
	}

	void Start()
	{
		// CurrentMenuState starts as Closed, the enum's first value. The window is put in its
		// closed placement to match.
		SetDisabledPlacement();
		MenuManagerPMGUI.Instance.RegisterElement(this);
	}
	
	void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneWasLoaded;
		MenuManagerPMGUI.Instance.RemoveElement(this);
	}

	void SceneWasLoaded(Scene scene, LoadSceneMode sceneMode)
	{
		if (CurrentMenuState == MenuState.Open)
		{
			Open ();
		}
	}

	void SetupAnimation()
	{
		if (!IsAnimationPlayable) {
			return;
		}
		gameObjectAnimation.InitStartValues ();
		var data = gameObjectAnimation.GetDataOfType(AnimationDataPMGUI.AnimationType.Move);
		// For local-position Move animations, the target z becomes the window's current local z.
		// The animation therefore does not change the depth set by SetDepth.
		if (data != null && data.positionToType == AnimationDataPMGUI.PositionType.LocalPosition)
		{
			var position = transform.localPosition;
			float new_zPos = position.z;
			if (data.compensateLocalPosition)
				new_zPos -= PlacementManagerPMGUI.Instance.Cam.transform.localPosition.z;
			data.positionTo.z = new_zPos;
		}
	}

	void SetDepth()
	{
		Vector3 newPositon = transform.position;
		// The camera z cancels out, so z ends up equal to guiZPosition. Example: camera at -10 and
		// guiZPosition 2 gives -10 + 12 = 2.
		newPositon.z = PlacementManagerPMGUI.Instance.Cam.transform.position.z + (guiZPosition - PlacementManagerPMGUI.Instance.Cam.transform.position.z);

		transform.position = newPositon;
	}

	void InitChildElements()
	{
		childElements.AddRange(GetComponentsInChildren<MenuElementPMGUI>());
		// GetComponentsInChildren also returns this window's own component, so it is taken out of
		// the list.
		childElements.Remove(this);
		canAnimateChildren = false;

		for (int i = 0; i < childElements.Count; i++)
		{
			if (childElements[i].IsAnimationPlayable)
			{
				canAnimateChildren = true;
				break;
			}
		}
	}

	void PlayChildrenAnimations(bool isReversed)
	{
		// The counter is compared with childElements.Count, so children without a playable
		// animation are counted as finished before any child starts.
		childAnimationCounter = 0;
		for (int i = 0; i < childElements.Count; i++)
		{
			if (!childElements[i].IsAnimationPlayable)
				childAnimationCounter++;
		}
		for (int i = 0; i < childElements.Count; i++)
		{
			if (childElements[i].IsAnimationPlayable)
			{
				isAnimatingChildren = true;
				// Each subscription is removed by HandleChildAnimation when that child finishes.
				// Example: 5 children, 2 without animation. The counter starts at 2 and reaches 5
				// after 3 children finish.
				childElements[i].gameObjectAnimation.AnimationFinished += HandleChildAnimation;
				if (isReversed)
				{
					childElements[i].gameObjectAnimation.PlayReverse();
				}
				else
				{
					childElements[i].gameObjectAnimation.Play();
				}
			}
		}
	}

	void StopChildrenAnimation()
	{
		for (int i = 0; i < childElements.Count; i++)
		{
			if (childElements[i].IsAnimationPlayable)
			{
				// Handlers are removed first, so no later finish from these children reaches
				// HandleChildAnimation.
				childElements[i].gameObjectAnimation.AnimationFinished -= HandleChildAnimation;
				childElements[i].gameObjectAnimation.Stop();
			}
		}
		isAnimatingChildren = false;
		childAnimationCounter = 0;
	}

	/// <summary>
	/// In sequential opening, this sets the children to their start (or reversed start) frame while
	/// the main animation plays.
	/// </summary>
	void RewindChildrenAnimation(bool isReversed)
	{
		for (int i = 0; i < childElements.Count; i++)
		{
			if (childElements[i].IsAnimationPlayable)
			{
				if (isReversed)
				{
					childElements[i].gameObjectAnimation.RewindReversed();
				}
				else
				{
					childElements[i].gameObjectAnimation.Rewind();
				}
			}
		}
	}

	void HandleChildAnimation(GameObjectAnimationPMGUI obj)
	{
		obj.AnimationFinished -= HandleChildAnimation;

		childAnimationCounter++;

		// Only the last child to finish raises ChildrenAnimationsFinished.
		if (childAnimationCounter == childElements.Count)
		{
			isAnimatingChildren = false;
			OnChildrenAnimationsFinished();
		}
	}
	
	#region Public
	
	public void Open()
	{
		// With nothing to animate, the window opens in a single call.
		if(!canAnimateChildren && !IsAnimationPlayable)
		{
			OpenImmediate();
		}
		else
		{
		
			// Without a Move animation, the window is snapped to the camera before animating.
			if(!IsAnimationMovementDefined)
				ResetPlacementEnabled();

			// A transition still running is completed at once before the new one starts.
			StopCurrentAnimation();

			OnStartOpening();

			if (IsAnimationPlayable)
			{
				IsAnimating = true;
				SetAnimationTouchDetectionState(false);
				isAnimatingMain = true;
				gameObjectAnimation.AnimationFinished += HandleMainOpeningAnimationFinished;
				gameObjectAnimation.Play();
			}

			if (!canAnimateChildren)
			{
				return;
			}

			// In simultaneous modes, or without a main animation, children start at once; in sequential
			// modes they are rewound now and played when the main animation finishes.
			if (!IsAnimationPlayable || animationMode == MenuAnimationMode.ChildrenSimultaneous || animationMode == MenuAnimationMode.ChildrenSimultaneousOnlyEnable)
			{
				// Animation and touch blocking are started here only if the main animation has not
				// already done it.
				if (!isAnimatingMain)
				{
					IsAnimating = true;
					SetAnimationTouchDetectionState(false);
				}
				ChildrenAnimationsFinished += HandleChildrenOpenAnimationFinished;
				PlayChildrenAnimations(false);
			}
			else if (animationMode == MenuAnimationMode.ChildrenSequential || animationMode == MenuAnimationMode.ChildrenSequentialOnlyEnable)
			{
				RewindChildrenAnimation(false);
			}
		}
	}

	void HandleChildrenOpenAnimationFinished()
	{
		ChildrenAnimationsFinished -= HandleChildrenOpenAnimationFinished;
		isAnimatingChildren = false;
		Debug.Log("ANIMATING CHILDREN DONE " + isAnimatingMain);
		// If the main animation is still running, HandleMainOpeningAnimationFinished completes the
		// opening.
		if (!isAnimatingMain)
		{
			OpenAnimationFinished();
		}
	}

	void HandleMainOpeningAnimationFinished(GameObjectAnimationPMGUI obj)
	{
		gameObjectAnimation.AnimationFinished -= HandleMainOpeningAnimationFinished;
		isAnimatingMain = false;

		if (canAnimateChildren)
		{
			// In sequential modes the children start only now. In the other modes the opening
			// completes here once the children are already done.
			if (animationMode == MenuAnimationMode.ChildrenSequential || animationMode == MenuAnimationMode.ChildrenSequentialOnlyEnable)
			{
				ChildrenAnimationsFinished += HandleChildrenOpenAnimationFinished;
				PlayChildrenAnimations(false);
			}
			else if (!isAnimatingChildren)
			{
				OpenAnimationFinished();
			}
		}
		else
		{
			OpenAnimationFinished();
		}
	}
	
	void OpenAnimationFinished()
	{
		
		SetAnimationTouchDetectionState(true);
		IsAnimating = false;
		OnFinishedOpening();
	}
	
	public void OpenImmediate()
	{
		OnStartOpening();
		// A Move animation is jumped to its last frame; otherwise the window is snapped to the
		// camera. Opening and Open are both reported in this call.
		if (IsAnimationMovementDefined)
		{
			gameObjectAnimation.SetLastFrame();
		}
		else
		{
			ResetPlacementEnabled();
		}
		OnFinishedOpening();
	}
	
	public void Close()
	{
		if(!canAnimateChildren && !IsAnimationPlayable)
		{
			CloseImmediate();
		}
		else
		{
		
			StopCurrentAnimation();
			
			OnStartClosing();
			
			// Only ChildrenSequential and ChildrenSimultaneous play children in reverse on close.
			// The OnlyEnable modes animate children only when opening.
			if (canAnimateChildren && (animationMode == MenuAnimationMode.ChildrenSequential || animationMode == MenuAnimationMode.ChildrenSimultaneous))
			{
				IsAnimating = true;
				SetAnimationTouchDetectionState(false);
				isAnimatingChildren = true;
				ChildrenAnimationsFinished += HandleChildrenAnimationsFinished;
				PlayChildrenAnimations(true);
			}
			// The main reverse animation starts now in every case except ChildrenSequential with
			// animated children. In that case it waits for HandleChildrenAnimationsFinished.
			if ( !canAnimateChildren || animationMode == MenuAnimationMode.ChildrenSimultaneous 
			    || animationMode == MenuAnimationMode.ChildrenSimultaneousOnlyEnable || animationMode == MenuAnimationMode.ChildrenSequentialOnlyEnable)
			{
				if(IsAnimationPlayable)
				{
					if (!isAnimatingChildren)
					{
						IsAnimating = true;
						SetAnimationTouchDetectionState(false);
					}
					isAnimatingMain = true;
					gameObjectAnimation.AnimationFinished += HandleMainAnimationCloseFinished;
					gameObjectAnimation.PlayReverse();
				}
				else if (!isAnimatingChildren)
				{
					// Neither part is animating, so the close completes immediately.
					CloseAnimationFinished();
				}
			}
		}
	}

	void HandleChildrenAnimationsFinished()
	{
		ChildrenAnimationsFinished -= HandleChildrenAnimationsFinished;
		isAnimatingChildren = false;
		if (animationMode == MenuAnimationMode.ChildrenSequential)
		{
			// In sequential mode the main animation reverses only after the children finish.
			// Without a main animation, the window is placed off-screen through CloseImmediate.
			if (IsAnimationPlayable)
			{
				isAnimatingMain = true;
				gameObjectAnimation.AnimationFinished += HandleMainAnimationCloseFinished;
				gameObjectAnimation.PlayReverse();
			}
			else
			{
				CloseImmediate();
				CloseAnimationFinished();
			}
		}
		else if (!isAnimatingMain)
		{
			CloseAnimationFinished();
		}
	}

	void HandleMainAnimationCloseFinished(GameObjectAnimationPMGUI obj)
	{
		gameObjectAnimation.AnimationFinished -= HandleMainAnimationCloseFinished;
		isAnimatingMain = false;
		// Completes only if the children are done; otherwise HandleChildrenAnimationsFinished
		// does.
		if (!isAnimatingChildren)
		{
			CloseAnimationFinished();
		}
	}
	
	void CloseAnimationFinished()
	{
		// Without a Move animation the window is snapped off-screen at the end. With one, the
		// reversed animation has positioned it.
		if(!IsAnimationMovementDefined)
			ResetPlacementDisabled();
		
		SetAnimationTouchDetectionState(true);
		IsAnimating = false;
		OnFinishedClosing();
	}

	void StopCurrentAnimation()
	{
		// An interrupted transition is reported as finished at once: Opening becomes Open and
		// Closing becomes Closed. Its handlers are removed so a late finish cannot complete it
		// again.
		if (IsAnimating)
		{
			StopChildrenAnimation();
			IsAnimating = false;
			isAnimatingMain = false;
			SetAnimationTouchDetectionState(true);

			if(CurrentMenuState == MenuState.Opening)
			{
				gameObjectAnimation.AnimationFinished -= HandleMainOpeningAnimationFinished;
				ChildrenAnimationsFinished -= HandleChildrenOpenAnimationFinished;
				OnFinishedOpening();
			}
			else if(CurrentMenuState == MenuState.Closing)
			{
				gameObjectAnimation.AnimationFinished -= HandleMainAnimationCloseFinished;
				ChildrenAnimationsFinished -= HandleChildrenAnimationsFinished;
				OnFinishedClosing();
			}
		}
	}

	
	public void CloseImmediate()
	{
		OnStartClosing();
		SetDisabledPlacement();
		OnFinishedClosing();
	}
	
	void ResetPlacementEnabled()
	{

		// Centres the window on the camera's x and y while keeping its own z.
		var camPos = PlacementManagerPMGUI.Instance.Cam.transform.position;
		camPos.z = transform.position.z;
		transform.position = camPos;
	}
	
	void SetDisabledPlacement()
	{
		// With a Move animation, the animation is rewound to its first frame. Otherwise the window
		// is placed at the configured screen edge.
		if(IsAnimationMovementDefined)
			gameObjectAnimation.Rewind();
		else
			ResetPlacementDisabled();
	}
	
	public void ResetPlacementDisabled()
	{
		// Needs a Collider on this object, because its bounds size the edge placement.
		var newPosition = PlacementManagerPMGUI.Instance.GetScreenEdgePosition(defaultPlacementData.defaultOffscreenPosition, 
		                                                                       transform, 
		                                                                       transform.localPosition, 
		                                                                       GetComponent<Collider>().bounds,
		                                                                       defaultPlacementData.defaultOffscreenMargin, 
		                                                                       defaultPlacementData.useLocalPosition, 
		                                                                       false);

		transform.localPosition = newPosition;
	}

	void SetAnimationTouchDetectionState(bool state)
	{
		// Passing false blocks touches and true unblocks them. This happens only for locking menus
		// and only when a DragObserver instance exists.
		if (isLockingMenu)
		{
			if(DragObserverPMGUI.Instance != null)
				DragObserverPMGUI.BlockTouches = !state;
		}
	}
	#endregion

	#region Events
	/// <summary>
	/// Edge, margin and coordinate-space settings used by ResetPlacementDisabled.
	/// </summary>
	[Serializable]
	public class WindowPlacementData
	{
		public ScreenEdgePosition defaultOffscreenPosition = ScreenEdgePosition.Bottom;
		public Vector2 defaultOffscreenMargin;
		public bool useLocalPosition = true;
	}

	public enum MenuState
	{
		Closed,
		Open,
		Closing,
		Opening,
	}

	public enum MenuAnimationMode
	{
		ChildrenSequential,
		ChildrenSimultaneous,
		ChildrenSequentialOnlyEnable,
		ChildrenSimultaneousOnlyEnable,
	}

	void OnStartClosing()
	{
		CurrentMenuState = MenuState.Closing;

		if(MenuManagerPMGUI.Instance != null)
		MenuManagerPMGUI.Instance.OnMenuClose(this);
	}

	void OnStartOpening()
	{
		CurrentMenuState = MenuState.Opening;

		if(MenuManagerPMGUI.Instance != null)
		MenuManagerPMGUI.Instance.OnMenuOpen(this);
	}

	void OnFinishedClosing()
	{
		CurrentMenuState = MenuState.Closed;

		if(MenuManagerPMGUI.Instance != null)
		MenuManagerPMGUI.Instance.OnMenuClosed(this);

	}

	void OnFinishedOpening()
	{
		CurrentMenuState = MenuState.Open;

		if(MenuManagerPMGUI.Instance != null)
		MenuManagerPMGUI.Instance.OnMenuOpened(this);
	}

	void OnChildrenAnimationsFinished()
	{
		if (ChildrenAnimationsFinished != null)
		{
			// Raised only when a handler is subscribed.
			ChildrenAnimationsFinished();
		}
	}

	#endregion
}
