/*
 * Scrolls a row or column of ListElement objects inside a fixed visible area, driven by drag
 * events from ObserverColliders on the list and on every added element. Drags shift
 * desiredPosition along one axis. Each Update eases currentPosition toward it, then either moves
 * the shared Parent transform (Together) or lays out each element itself and recycles hidden ones
 * to the other end (Wheel). Releasing snaps or clamps, and FocusChange fires once the list
 * settles. Throughout, elements and elementData stay index-aligned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ParkingGame.Gameplay;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(ObserverCollider))] 
public class SlideList : StoringMonoBehaviour {	
	/// <summary>
	/// In ListBounds mode, a drag or snap that overshoots a bound is held at that bound times this
	/// value. Zero or less disables the soft limit while dragging.
	/// </summary>
	public float softBoundsLimit;
	public Alignment alignment;
	public Direction direction;
	public SlideMode slideMode;
	public ElementMovementBounds movementBounds;
	
	public Vector2 visibleArea = new Vector2(175,118);
	public bool matchColliderToVisibleArea = true;
	public bool createBlockingColliders = true;
	
	/// <summary>
	/// Component index into Vector2/Vector3 for the scroll axis, cast from alignment; every
	/// axis-specific read and write goes through it.
	/// </summary>
	private int intAlignment;
	/// <summary>
	/// Signed layout direction cast from direction, negated for non-horizontal alignments; its sign
	/// decides whether elements sit at positive or negative offsets.
	/// </summary>
	private int intDirection;
	
	/// <summary>
	/// When false, all three touch handlers ignore input; SetMovementBlock recomputes it after each
	/// add and on clear.
	/// </summary>
	private bool hasEnoughElementsForMovement = true;
	public SnapMode snapMode = SnapMode.CurrentPage;
	
	private ObserverCollider observerCollider;
	private BoxCollider boxCollider;
	private BoxCollider[] blockingColliders;
	
	public float elementMargin = 1;
	public float depthElementOffset = -.2f;
	public List<ListElement> elements = new List<ListElement>();
	public List<ElementData> elementData = new List<ElementData>();
	
	/// <summary>
	/// Lerp rate per second: with a 1/60 s frame the list covers 12/60 = 0.2 of the remaining
	/// distance.
	/// </summary>
	private float slideSpeedBase = 12;
	private float sliderPositionMin;
	private float sliderPositionMax;
	
	private float listEdgeStart;
	private float listEdgeEnd;
	
	private float slideSpeed;
	
	/// <summary>
	/// Target scroll offset. currentPosition eases toward it, and lastPosition keeps the previous
	/// frame's currentPosition so Wheel mode applies only the per-frame delta.
	/// </summary>
	private Vector3 desiredPosition;
	private Vector3 lastPosition;
	private Vector3 currentPosition;
	private Vector3 offset;
	/// <summary>
	/// Last drag speed in units per real second along the axis, compared with changeFingerVelocity
	/// on release.
	/// </summary>
	private float fingerVelocity;
	
	private float fingerDistance;
	/// <summary>
	/// Release speed above which snapping moves one element from the one focused at drag start,
	/// instead of to the nearest one.
	/// </summary>
	private float changeFingerVelocity = 30;
	private int startingFocusedElement;
	
	private float previousRealTime;
	private float realTime;
	
	private float desiredDistance;
	
	private bool isMoving;
	/// <summary>
	/// Set when a release or SetCurrentElement starts an animation; cleared, with a FocusChange,
	/// once the list is within 2 units of its target.
	/// </summary>
	private bool isAutoAnimatingList;
	
	private bool blockSlideWithOpenGL1;
	
	/// <summary>
	/// Created in Awake; every element is parented here, and Together mode scrolls by moving this
	/// transform.
	/// </summary>
	public Transform parent;
	
	
	public bool scale;
	
	public bool manuallySetFirstElement;
	
	#region Delegates & Events
	public event Action BeginMove;
	public event Action<ListElement> FocusChange;
	public event Action<ListElement> ElementAdded;
	public event Action ElementRangeAdded;
	public event Action ListCleared;
	public event Action<Vector2> ListVisibleAreaChanged;
	public event Action ListCreated;
	#endregion
	
	#region Properties
	/// <summary>
	/// In ListBounds mode, an out-of-range x is replaced by the crossed bound times
	/// softBoundsLimit. With sliderPositionMin -350 and a limit of 1.1, -400 becomes -385; a bound
	/// of 0 pins the value at 0. Only x is tested.
	/// </summary>
	public Vector3 DesiredPosition {
		get {
			return desiredPosition;
		}
		set {
			if(movementBounds == ElementMovementBounds.ListBounds) {
				if(value.x < sliderPositionMin) {
					value.x = sliderPositionMin * softBoundsLimit;
				} else if (value.x > sliderPositionMax) {
					value.x = sliderPositionMax * softBoundsLimit;
				}
			}
			
			desiredPosition = value;
		}
	}
	
	public Vector2 VisibleArea {

		get {
			return visibleArea;
		}
		
		set {
			
			if(visibleArea != value){
				visibleArea = value;
				
				Debug.Log(visibleArea);
				
				if(matchColliderToVisibleArea) {
					SetBoxCollider();
				}
				
				if(createBlockingColliders) {
					SetBlockers();

				}
				
				OnListVisibleAreaChanged(visibleArea);
			}
		}
	}
	
	/// <summary>
	/// Lazily caches the collider; the cast relies on the RequireComponent(typeof(BoxCollider))
	/// attribute on the class.
	/// </summary>
	public BoxCollider BoxCol {
		get {
			
			if(boxCollider == null) {
				boxCollider = (BoxCollider)this.collider;
			}
			
			return boxCollider;
		}
	}

	public bool IsAnimating {
		get; private set;
	}
	#endregion
	
	#region ElementMovementBounds
	/// <summary>
	/// ListBounds gives one element per page and clamps between the slider bounds; Rotation stacks
	/// elements by size and is never clamped, letting Wheel mode recycle them.
	/// </summary>
	public enum ElementMovementBounds
	{
		ListBounds,
		Rotation
	}
	#endregion
	
	#region SlideMode
	public enum SlideMode
	{
		Together,
		Wheel
	}
	#endregion
	
	#region SnapMode
	public enum SnapMode {
		None,
		CurrentPage
	}
	#endregion
	
	#region Data
	/// <summary>
	/// Per-element layout record kept at the same index as its ListElement in elements; any
	/// reordering must move both lists together.
	/// </summary>
	[System.Serializable]
	public class ElementData
	{
		public Vector3 currentLocalPosition;
		public Vector3 initialPosition;
		public Vector2 initialSize;
		public Vector3 initialScale;
	}
	#endregion
	
	public static bool levelMenu;
    
	#region Monobehaviour Methods
	/// <summary>
	/// SetIntEnums must run before SetMovementBlock, which indexes vectors with intAlignment.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		if(matchColliderToVisibleArea) {
			SetBoxCollider();
		}
		
		CreateParent();
		
		SetIntEnums();
		
		SetMovementBlock();
		
		blockSlideWithOpenGL1 = false; 
	}
   
	
	/// <summary>
	/// The blockers are sized from the camera, so when PlacementManager has none yet, their
	/// creation waits for CameraLoaded.
	/// </summary>
	void Start()
	{
		SetupColliders();
		
		
		if(createBlockingColliders) {
			if(PlacementManager.Instance.Cam != null) {
				CreateBlockingColliders();
			} else {
				PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
			}
		}
		
		if(!manuallySetFirstElement) {
			OnFocusChange();
		}
	}
   
	void OnDestroy() {
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
	}
	
	
   
	void Update()
	{
		if(!SlideList.levelMenu) {
			MoveList();
		}
	}
	
	void OnDrawGizmos() {
		Rect area = new Rect(transform.position.x + (-visibleArea.x/2),
                        transform.position.y + (-visibleArea.y/2),
                        visibleArea.x,
                        visibleArea.y);
		
		ParkingGame.Util.DrawRect(area, Color.green, transform.position.z);
	}
	#endregion
	
	void HandleCameraLoaded() {
		PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
		CreateBlockingColliders();
	}
	
	#region Controll Handling
	// called when user starts action
	protected virtual void HandleObserverColliderBeginMove(ObserverTouch touch) {
		if(!blockSlideWithOpenGL1 && hasEnoughElementsForMovement) {
			previousRealTime = Time.realtimeSinceStartup;
		
			fingerVelocity = 0;
			isMoving = true;
			startingFocusedElement = CalculateCurrentElement();
			
			OnBeginMove();
			
		}
	}
   
	// called when user moves
	protected virtual void HandleObserverColliderMoving(ObserverTouch touch) {
		// Only the delta along the scroll axis is kept. Velocity is that delta over the real time
		// since the previous event: 2 units in 0.05 s gives 40, above the flick threshold of 30.
		if(!blockSlideWithOpenGL1 && hasEnoughElementsForMovement) {
			offset = Vector3.zero;
			offset[intAlignment] = touch.deltaWorldPosition[intAlignment];
			
			if(softBoundsLimit > 0) {
				DesiredPosition = desiredPosition + offset;
			} else {
				desiredPosition += offset;
			}
			
			fingerVelocity = offset[intAlignment] / (Time.realtimeSinceStartup - previousRealTime);
			fingerDistance += offset[intAlignment];
			
			previousRealTime = Time.realtimeSinceStartup;
		}
	}
	
	protected virtual void HandleObserverColliderEndMove(ObserverTouch touch) {
		if(!blockSlideWithOpenGL1 && hasEnoughElementsForMovement) {
			SnapList();
			
			isMoving = false;
			isAutoAnimatingList = true;
			
			fingerDistance = 0;
		}
	}
	#endregion
	
	#region Movement Methods
	
	private void MoveList()
	{
		ApplyPositionLerp();
		
		MoveElements();
	}
	
	private void MoveElements() {
		switch(slideMode) {
			case SlideMode.Together:
				MoveListTogether();
			break;
			
			case SlideMode.Wheel:
				MoveListAsWheel();
			break;
		}
	}
	
   
	private void SnapList()
	{
		switch(snapMode) {
	        case SnapMode.CurrentPage:
	            ClampPositionToPage();
	            break;
	
			case SnapMode.None:
				if(movementBounds == ElementMovementBounds.ListBounds) {
					ClampPositionToBounds();
				}
				break;
		}
	}
	
	/// <summary>
	/// The step is elapsed real time times slideSpeed, which Vector3.Lerp clamps at 1, so after a
	/// long gap, including the first call while realTime is 0, the list jumps to the target. Within
	/// 0.05 units it snaps exactly, but only when no drag is active.
	/// </summary>
	private void ApplyPositionLerp()
    {
        CalculateMovementSpeed();
		
		desiredDistance = Mathf.Abs(currentPosition[intAlignment] - desiredPosition[intAlignment]);
		IsAnimating = false;
		if(desiredDistance > 0.05f) {
			IsAnimating = true;
			
			currentPosition = Vector3.Lerp(currentPosition, desiredPosition, (Time.realtimeSinceStartup - realTime) * slideSpeed);
		} else if(!isMoving) {
			currentPosition = desiredPosition;
		}
		
		if(!isMoving && desiredDistance < 2 && isAutoAnimatingList) {
			isAutoAnimatingList = false;
			OnFocusChange();
		}
		
		realTime = Time.realtimeSinceStartup;
    }


	
	private void MoveListTogether()
	{
		if(parent.localPosition != currentPosition) {
			parent.localPosition = currentPosition;
		}
	}
   
	
	/// <summary>
	/// Lays out elements one by one. Those before the first visible one are parked past the box's
	/// negative edge, those after the last visible one past its positive edge, and visible ones sit
	/// at their tracked position plus the scale offset. If hidden elements pile up on one side,
	/// some move to the other end and the pass repeats.
	/// </summary>
	private void MoveListAsWheel()
    {
		Vector3 movementDistance = currentPosition - lastPosition;
		int lastVisibleIndex = -1;
		int firstVisibleIndex = -1;
		float minElementScaleFactor = 0.3f;
		float halfBoxSize = BoxCol.size[intAlignment]/2;
		
		float elementEdgeOffset = 0;
		
		for(int i = 0; i < elements.Count; i++)
		{
			float elementScaleFactor = 1f;
			
			if(scale) {
				// Distance from the list centre sets the scale: in a 175-unit box, an element 70
				// units out gets 1 - 70/175 = 0.6, clamped to 0.3..1.
				float elementLocalPosition = elementData[i].currentLocalPosition[intAlignment] + parent.localPosition[intAlignment];
				if(Mathf.Abs(elementLocalPosition) > 0f) {
					elementScaleFactor = 1f - (Mathf.Abs(elementLocalPosition))/BoxCol.size[intAlignment];
				}
				elementScaleFactor = Mathf.Clamp(elementScaleFactor, minElementScaleFactor, 1f);
				
				elements[i].transform.localScale = Vector3.Scale(new Vector3(elementScaleFactor,elementScaleFactor,1f), elementData[i].initialScale);
					
				// Pulls shrunken elements toward the centre by size * 2 * (1 - factor)^2: a
				// 50-unit element at factor 0.6 moves 16 units inward.
				elementEdgeOffset = elementData[i].initialSize[intAlignment] * 2 * (1f - elementScaleFactor) * (1f - elementScaleFactor) * (-Mathf.Sign(elementLocalPosition));
			}
			elementData[i].currentLocalPosition = elementData[i].currentLocalPosition + movementDistance;
			
			if(firstVisibleIndex < 0) {
				if(ElementShouldBeVisibleStart(i, elementEdgeOffset, elementScaleFactor)) {
					firstVisibleIndex = i;
					
					if(ElementShouldBeVisibleEnd(i, elementEdgeOffset, elementScaleFactor)) {
						Vector3 pos3 = elementData[i].currentLocalPosition;
						pos3[intAlignment] = elementData[i].currentLocalPosition[intAlignment] + elementEdgeOffset;
						elements[i].transform.localPosition = pos3;
					}
				} else if(elements[i].transform.localPosition[intAlignment] != -halfBoxSize - elementData[i].initialSize[intAlignment]/2) {
					Vector3 pos3 = elementData[i].currentLocalPosition;
					pos3[intAlignment] = -halfBoxSize - elementData[i].initialSize[intAlignment]/2;
					elements[i].transform.localPosition = pos3;
				}
			} else {
				if(ElementShouldBeVisibleEnd(i, elementEdgeOffset, elementScaleFactor)) {
					lastVisibleIndex = i;
					
					Vector3 pos3 = elementData[i].currentLocalPosition;
					pos3[intAlignment] = elementData[i].currentLocalPosition[intAlignment] + elementEdgeOffset;
					elements[i].transform.localPosition = pos3;
				} else if(elements[i].transform.localPosition[intAlignment] != halfBoxSize + elementData[i].initialSize[intAlignment]/2) {
					Vector3 pos3 = elementData[i].currentLocalPosition;
					pos3[intAlignment] = halfBoxSize + elementData[i].initialSize[intAlignment]/2;
					elements[i].transform.localPosition = pos3;
				}
			}
		}
		
		
		// Elements hidden before the first visible one, minus those hidden after the last: 10
		// elements visible from 5 to 7 give 6 - 3 = 3, so 3/2 + 1 = 2 elements move to the back.
		int elementShift = firstVisibleIndex + 1 - (elements.Count - lastVisibleIndex);
		bool refreshList = false;
		
		if(elementShift > 2) {
			ListElement movedElement = null;
			ElementData movedElementData = null;
			ElementData neighbourData = null;
			
			for(int i = 0; i <= elementShift/2; i++) {
				movedElement = elements[0];
				
				elements.RemoveAt(0);
				elements.Add(movedElement);
				
				movedElementData = elementData[0];
				
				Vector3 pos = movedElement.transform.localPosition;
				pos[intAlignment] = halfBoxSize + movedElementData.initialSize[intAlignment]/2;
				movedElement.transform.localPosition = pos;
				
				elementData.RemoveAt(0);
				elementData.Add(movedElementData);
				
				neighbourData = elementData[elementData.Count-2];
				
				// Each moved element is tracked one margin beyond the new second-to-last element,
				// while its transform is parked past the positive edge.
				movedElementData.currentLocalPosition[intAlignment] = neighbourData.currentLocalPosition[intAlignment] + 
																	 neighbourData.initialSize[intAlignment]/2 +
																	 movedElementData.initialSize[intAlignment]/2 +
																	 elementMargin;
			}
			
			refreshList = true;
		} else if(elementShift < -2) {
			ListElement movedElement = null;
			ElementData movedElementData = null;
			ElementData neighbourData = null;
			int lastElementIndex = 0;
			
			for(int i = 0; i <= -elementShift/2; i++) {
				lastElementIndex = elements.Count-1;
				
				movedElement = elements[lastElementIndex];
				
				elements.RemoveAt(lastElementIndex);
				elements.Insert(0, movedElement);
				
				movedElementData = elementData[lastElementIndex];
				
				Vector3 pos = movedElement.transform.localPosition;
				pos[intAlignment] = -halfBoxSize - movedElementData.initialSize[intAlignment]/2;
				movedElement.transform.localPosition = pos;
				
				elementData.RemoveAt(lastElementIndex);
				elementData.Insert(0, movedElementData);
				
				neighbourData = elementData[1];
				
				movedElementData.currentLocalPosition[intAlignment] = neighbourData.currentLocalPosition[intAlignment] - 
																	 neighbourData.initialSize[intAlignment]/2 -
																	 movedElementData.initialSize[intAlignment]/2 -
																	 elementMargin;
			}
			
			refreshList = true;
		}
		
		// Updated before the recursive call, so the second pass applies a zero delta and moves
		// nothing twice.
		lastPosition = currentPosition;
		
		if(refreshList) MoveListAsWheel();
    }
	
	/// <summary>
	/// False when the element's positive edge, using its scaled half-size plus 0.1, is still left
	/// of the negative box edge. In a 175-unit box, an element at -120, size 50, factor 0.5 reaches
	/// -107.4 &lt; -87.5. This reads the boxCollider field, which the BoxCol call in
	/// MoveListAsWheel fills.
	/// </summary>
	private bool ElementShouldBeVisibleStart(int elementIndex, float elementPositionOffset, float elementScaleFactor) {
		
		float elementEdgeSize = (elementData[elementIndex].initialSize[intAlignment]/2) * elementScaleFactor;
		
		if(elementData[elementIndex].currentLocalPosition[intAlignment] + elementPositionOffset + elementEdgeSize + 0.1f < -boxCollider.size[intAlignment]/2) {
			return false;
		}
		
		return true;
	}
	
	
	
	/// <summary>
	/// False when the element's negative edge, using its full half-size and a 0.1 margin, lies
	/// beyond the positive box edge.
	/// </summary>
	private bool ElementShouldBeVisibleEnd(int elementIndex, float elementPositionOffset, float elementScaleFactor) {
		
		float elementEdgeSize = (elementData[elementIndex].initialSize[intAlignment]/2);
		
		if(elementData[elementIndex].currentLocalPosition[intAlignment] + elementPositionOffset - elementEdgeSize - 0.1f > boxCollider.size[intAlignment]/2) {
			return false;
		}
		
		return true;
	}
	
	#endregion
   
	
	#region Placement Methods
	private void CalculateMovementSpeed()
	{
		PositionOutOfBoundsDistance(desiredPosition);
		
		slideSpeed = slideSpeedBase;
	}
	
	private float PositionOutOfBoundsDistance(Vector3 position)
	{
		if(movementBounds == ElementMovementBounds.ListBounds) {
			if(position[intAlignment] < sliderPositionMin) {
				return Mathf.Abs(sliderPositionMin - position[intAlignment]);
			} else if(position[intAlignment] > sliderPositionMax) {
				return Mathf.Abs(sliderPositionMax - position[intAlignment]);
			}
		}
		
		return 0;
	}
	
	private bool ClampPositionToBounds() {
	
		if(movementBounds == ElementMovementBounds.ListBounds) {
			if(desiredPosition[intAlignment] < sliderPositionMin) {
				desiredPosition[intAlignment] = sliderPositionMin;
				return true;
			} else if(desiredPosition[intAlignment] > sliderPositionMax) {
				desiredPosition[intAlignment] = sliderPositionMax;
				return true;
			}
		}
		
		return false;
	}
   
	/// <summary>
	/// An out-of-bounds release only clamps. Otherwise the target is the nearest element, or one
	/// step from the drag-start element when the release speed exceeds changeFingerVelocity.
	/// </summary>
	private void ClampPositionToPage()
	{
		if(ClampPositionToBounds()) {
			
		} else {
			
			int currentElement = CalculateCurrentElement();
		
			
			if(Mathf.Abs(fingerVelocity) > changeFingerVelocity) {
				if(movementBounds == ElementMovementBounds.ListBounds) {
					// ListBounds indices are negative when intDirection is positive, so the index
					// is flipped, clamped, and flipped back. With intDirection 1, start -2 and a
					// negative flick: -3, then 3, within 0..4 for five elements, then -3.
					currentElement = startingFocusedElement + (int)Mathf.Sign(fingerVelocity);
					int direction = (int)Mathf.Sign(-intDirection);
					
					currentElement = Mathf.Clamp(currentElement*direction, 0, elements.Count-1)*direction;
				} else {
					currentElement = startingFocusedElement + ((int)Mathf.Sign(fingerVelocity)*-intDirection);
					currentElement = Mathf.Clamp(currentElement, 0, elements.Count-1);
				}
			}

			desiredPosition[intAlignment] = CalculateDesiredPositionForElement(currentElement);
		
			if(softBoundsLimit > 0) {
				DesiredPosition = desiredPosition;
			}
		}
	}
	
	/// <summary>
	/// Called with each new element's offset, so the last element fixes the range. CurrentPage runs
	/// from 0 to minus that offset: four elements 175 apart with intDirection 1 give -525..0. None
	/// shifts the range so the end elements' outer edges stop at the visible edges.
	/// </summary>
	private void SetMovementBounds(float lastElementPosition) {
		switch(snapMode) {
			case SnapMode.CurrentPage:
				if(intDirection < 0) {
					sliderPositionMax = -lastElementPosition;
					sliderPositionMin = 0;
				} else {
					sliderPositionMax = 0;
					sliderPositionMin = -lastElementPosition;
				}
			break;
			case SnapMode.None:
				if(intDirection < 0) {
					sliderPositionMin = VisibleArea[intAlignment] / 2 + intDirection * elements[0].Size[intAlignment] / 2;
					sliderPositionMax = -lastElementPosition - VisibleArea[intAlignment] / 2 - intDirection * elements[elements.Count-1].Size[intAlignment] / 2;
				} else {
					sliderPositionMax = -VisibleArea[intAlignment] / 2 + intDirection * elements[0].Size[intAlignment] / 2;
					sliderPositionMin = -lastElementPosition + VisibleArea[intAlignment] / 2 - intDirection * elements[elements.Count-1].Size[intAlignment] / 2;
				}
			break;
		}
	}
	
	/// <summary>
	/// CurrentPage needs at least two elements. With None, only Rotation lists whose first-to-last
	/// span exceeds the visible extent can move: elements at 0 and 120, each 50 wide, span 170 &lt;
	/// 175, so they cannot.
	/// </summary>
	private void SetMovementBlock() {
		switch(snapMode) {
			case SnapMode.CurrentPage:
				hasEnoughElementsForMovement = elements.Count > 1;
				break;
			case SnapMode.None:
				if(elements.Count > 0 && movementBounds == ElementMovementBounds.Rotation) {
					ListElement start = elements[0];
					ListElement end = elements[elements.Count-1];
					
					float startEndDiff = (Mathf.Abs(start.transform.localPosition[intAlignment] - end.transform.localPosition[intAlignment]) + start.Size[intAlignment]/2 + end.Size[intAlignment]/2);
					
					hasEnoughElementsForMovement = (startEndDiff) > VisibleArea[intAlignment];
				} else {
					hasEnoughElementsForMovement = false;
				}
			break;
		}
	}
	
	/// <summary>
	/// ListBounds returns a signed page index: -400 / 175 = -2.29 rounds to -2. Rotation returns
	/// the index of the element tracked nearest the centre, the earlier one winning ties;
	/// elementData must not be empty.
	/// </summary>
	public int CalculateCurrentElement() {
		
		if(movementBounds == ElementMovementBounds.ListBounds) {
			
			return Mathf.RoundToInt(desiredPosition[intAlignment] / visibleArea[intAlignment]);
		} else {
			int closestElement = 0;
			
			float elementDistance = Mathf.Abs(elementData[0].currentLocalPosition[intAlignment]);
			
			for(int i = 1; i < elementData.Count; i++) {
				if(Mathf.Abs(elementData[i].currentLocalPosition[intAlignment]) < elementDistance) {
					closestElement = i;
					
					elementDistance = Mathf.Abs(elementData[i].currentLocalPosition[intAlignment]);
				}
			}
			
			return closestElement;
		}
	}
	
	/// <summary>
	/// ListBounds returns a page offset. Rotation returns the shift that brings the element's
	/// tracked position to the centre, with Abs turning signed indices into list indices.
	/// </summary>
	private float CalculateDesiredPositionForElement(int elementIndex) {
		if(movementBounds == ElementMovementBounds.ListBounds) {
			return elementIndex * visibleArea[intAlignment];
		}
		
		return currentPosition[intAlignment] - elementData[Mathf.Abs(elementIndex)].currentLocalPosition[intAlignment];
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// Adds every element without resetting, raises ListCreated, then resets to the start and
	/// raises FocusChange unless manuallySetFirstElement is set.
	/// </summary>
	public void AddElementRange(List<ListElement> elementsToAdd) {
		foreach(ListElement element in elementsToAdd) {
			AddElementWithoutUpdating(element);
		}
		
		OnListCreated();
		
		
		
		if(!manuallySetFirstElement) {
			ResetSliderPlacement();
			OnFocusChange();
		}
	}
	
	/// <summary>
	/// Reparents before setting the local position, so the offset is relative to parent; the new
	/// offset then resets the slider bounds.
	/// </summary>
	private void AddElementWithoutUpdating(ListElement element) {
		element.slideList = this;
		
		element.transform.parent = parent;
		
		Vector3 localPosition = UnityEngine.Vector3.forward * depthElementOffset;
		
		// Rotation stacks by size: after a 50-unit element at 0, a 30-unit one with margin 1 goes
		// to (25 + 1 + 15) * intDirection. ListBounds puts element n n pages out.
		if(movementBounds == ElementMovementBounds.Rotation) {
			if(elements.Count == 0) {
				localPosition[intAlignment] = 0;
			} else {
				ElementData lastElementData = elementData[elementData.Count - 1];
				localPosition[intAlignment] =  lastElementData.currentLocalPosition[intAlignment] + (lastElementData.initialSize[intAlignment]/2 + elementMargin + element.Size[intAlignment]/2) * intDirection;
			}
		} else {
			localPosition[intAlignment] = visibleArea[intAlignment] * elements.Count * intDirection;
		}
		
		elementData.Add(new ElementData() {
			initialPosition = localPosition,
			currentLocalPosition = localPosition,
			initialSize = element.Size,
			initialScale = element.transform.localScale
		});
		
		elements.Add(element);
		
		SetMovementBounds(localPosition[intAlignment]);
		
		element.transform.localPosition = localPosition;
		
		SetMovementBlock();
		
		ParkingGame.Util.MoveToLayer(element.transform, gameObject.layer);
		
		SetUpelementsColliders(element);
		
		OnElementAdded(element);
	}
   
	public void AddElement(ListElement element) {
		AddElementWithoutUpdating(element);
		ResetSliderPlacement();
	}
   
	/// <summary>
	/// Puts both current and target at the starting bound for the direction, and applies it at once
	/// through MoveList instead of waiting for Update.
	/// </summary>
	private void ResetSliderPlacement() {
		if(intDirection < 0) {
			currentPosition[intAlignment] = sliderPositionMin;
			desiredPosition[intAlignment] = sliderPositionMin;
		} else {
			currentPosition[intAlignment] = sliderPositionMax;
			desiredPosition[intAlignment] = sliderPositionMax;
		}
		
		MoveList();
	}

	public void SetCurrentElement(int element) {
		if(blockSlideWithOpenGL1) {
			SetCurrentElement(element, false);
		} else {
			SetCurrentElement(element, true);
		}
	}
	
	public void SetCurrentElement(int element, bool animate) {
		// Clamping and multiplying by -intDirection yields the signed ListBounds index: with
		// intDirection 1, index 7 in five elements becomes -4, a target of -4 pages.
		element = Mathf.Clamp(element, 0, elements.Count-1) * -intDirection;
		
		desiredPosition[intAlignment] = CalculateDesiredPositionForElement(element);
		
		isAutoAnimatingList = true;
		
		if(softBoundsLimit > 0) {
			DesiredPosition = desiredPosition;
		}
		
		OnBeginMove();
		
		// Without animation the list jumps, lays out and raises FocusChange at once; otherwise
		// Update raises it when the list settles.
		if(!animate) {
			currentPosition[intAlignment] = desiredPosition[intAlignment];
			MoveElements();
			OnFocusChange();
		}
	}
	
	public void SetCurrentElement(ListElement element, bool animate = true) {
		
		int elementIndex = elements.IndexOf(element);
		
		int currentElement = CalculateCurrentElement();
		
		if(elementIndex >= 0 && elementIndex != currentElement) {
			SetCurrentElement(elementIndex, animate);
		}
	}
	
	/// <summary>
	/// Steps from the absolute current index; Mathf.Sign returns 1 for 0, so direction 0 moves
	/// forward, and the overload clamps the result.
	/// </summary>
	public void SwitchToElementByOne(int direction) {
		SetCurrentElement(Mathf.Abs(CalculateCurrentElement()) + ((int)Mathf.Sign(direction)));
	}
	
	public void ClearList() {
		desiredPosition[intAlignment] = currentPosition[intAlignment] = 0;
		elements.Clear();
		elementData.Clear();
		SetMovementBlock();

		MoveElements();
		
		OnListCleared();
	}
	
	/// <summary>
	/// Routes drags on an element's own ObserverColliders to this list, so touching an element also
	/// scrolls it.
	/// </summary>
	private void SetUpelementsColliders(ListElement element) {
		ObserverCollider[] colliders = element.GetComponentsInChildren<ObserverCollider>();
		
		foreach(ObserverCollider collider in colliders) {
			SetColliderEvents(collider);
		}
	}
	
	public void DisconnectElementsColliders(ListElement element) {
		ObserverCollider[] colliders = element.GetComponentsInChildren<ObserverCollider>();
			
			foreach(ObserverCollider collider in colliders) {
				RemoveColliderEvents(collider);
			}
	}
	
	private void CreateBlockingColliders() {
		GameObject container = new GameObject("CollisionBlockers");
		container.transform.parent = transform;
		container.transform.localPosition = Vector3.zero;
		container.transform.localRotation = Quaternion.identity;
		container.transform.localScale = Vector3.one;
		
		CreateBlockers(container.transform);
		
		SetBlockers();
	}
	
	private void CreateBlockers(Transform parent) {
		
		blockingColliders = new BoxCollider[2];
		for(int i = 0; i < 2; i++) {
			GameObject gameObject = new GameObject("CollisionBlocker" + (i+1).ToString(),
												   new System.Type[]{typeof(BoxCollider), typeof(ObserverCollider)});
			
			gameObject.layer = this.gameObject.layer;
			
			gameObject.transform.parent = parent;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			
			blockingColliders[i] = gameObject.GetComponent<BoxCollider>();
		}
	}
	
	/// <summary>
	/// Fills the gap between the list's box and the camera's half-extent on each side along the
	/// axis. For horizontal lists, the half-height orthographicSize is scaled by screen aspect:
	/// with half-extent 160, a centred 175-unit box leaves 72.5 per side. Does nothing before the
	/// blockers exist.
	/// </summary>
	private void SetBlockers() {
		
		if(blockingColliders != null) {
			Camera camera = PlacementManager.Instance.Cam;
			
			float gameWindowHeight = camera.orthographicSize;
			if(alignment == Alignment.Horizontal)
				gameWindowHeight *= PlacementManager.ScreenWidth / PlacementManager.ScreenHeight;
			
			float localBoxCenter = (transform.localPosition[intAlignment] + BoxCol.center[intAlignment]/BoxCol.transform.localScale[intAlignment]);
			
			float window1 = (gameWindowHeight - localBoxCenter - BoxCol.size[intAlignment]/BoxCol.transform.localScale[intAlignment]/2);
			float window2 = (gameWindowHeight + localBoxCenter - BoxCol.size[intAlignment]/BoxCol.transform.localScale[intAlignment]/2);
			
			int crossAxis = ((intAlignment + 1)%2 == 1) ? 1 : 0;
			
			Vector3 size = new Vector3();
			size[intAlignment] = window1;
			size[crossAxis] = BoxCol.size[crossAxis]/BoxCol.transform.localScale[crossAxis];
			
			Vector3 size2 = new Vector3();
			size2[intAlignment] = window2;
			size2[crossAxis] = BoxCol.size[crossAxis]/BoxCol.transform.localScale[crossAxis];
			
			blockingColliders[0].size = size;
			
			blockingColliders[1].size = size2;
			
			Vector3 offset = Vector3.zero;
			offset.z = -0.9f;
			offset[intAlignment] = 
				BoxCol.size[intAlignment]/BoxCol.transform.localScale[intAlignment]/2 +
				blockingColliders[0].size[intAlignment]/2 +
				BoxCol.center[intAlignment]/BoxCol.transform.localScale[intAlignment];
			
			offset[crossAxis] = BoxCol.center[crossAxis]/BoxCol.transform.localScale[crossAxis];
				
			blockingColliders[0].transform.localPosition = offset;
			
			offset[intAlignment] = -(BoxCol.size[intAlignment]/BoxCol.transform.localScale[intAlignment]/2 + blockingColliders[1].size[intAlignment]/2) +
							BoxCol.center[intAlignment]/BoxCol.transform.localScale[intAlignment];
			
			offset[crossAxis] = BoxCol.center[crossAxis]/BoxCol.transform.localScale[crossAxis];
				
			blockingColliders[1].transform.localPosition = offset;
		}
	}
   
	private void SetupColliders()
	{
		observerCollider = GetComponent<ObserverCollider>();
		observerCollider.cancelOnExitCollider = false;
		
		SetColliderEvents(observerCollider);
	}
	
	private void SetColliderEvents(ObserverCollider collider) {
		collider.cancelOnExitCollider = false;
		collider.BeginMove += HandleObserverColliderBeginMove;
		collider.Moving += HandleObserverColliderMoving;
		collider.EndMove += HandleObserverColliderEndMove;
	}
	
	public void RemoveColliderEvents(ObserverCollider collider) {
		collider.BeginMove -= HandleObserverColliderBeginMove;
		collider.Moving -= HandleObserverColliderMoving;
		collider.EndMove -= HandleObserverColliderEndMove;
	}

	private void SetBoxCollider() {
		BoxCol.size = new Vector3(visibleArea.x, visibleArea.y, 0);
		BoxCol.center = Vector3.zero;
	}
	
	private void SetIntEnums() {
		intAlignment = (Int32)alignment;
		
		if(alignment == Alignment.Horizontal) {
			intDirection = (Int32)direction;
		} else {
			intDirection = 0 - (Int32)direction;
		}
	}
	
	private void CreateParent() {
		GameObject parentGameObject = new GameObject("Parent");
		parentGameObject.transform.parent = transform;
		parentGameObject.transform.localPosition = Vector3.zero;
		
		parent = parentGameObject.transform;
	}
	#endregion
	
	#region Event Methods
	void OnBeginMove() {
		if(BeginMove != null) {
			BeginMove();
		}
	}
	
	/// <summary>
	/// Signed page indices are made positive before indexing; nothing is raised for an empty list.
	/// </summary>
	public void OnFocusChange() {
		if(FocusChange != null && elements != null && elements.Count > 0)
			FocusChange(elements[Mathf.Abs(CalculateCurrentElement())]);
	}
	
	void OnElementAdded(ListElement listElement) {
		if(ElementAdded != null) {
			ElementAdded(listElement);
		}
	}

	void OnElementRangeAdded() {
		if(ElementRangeAdded != null) {
			ElementRangeAdded();
		}
	}
	
	void OnListCleared() {
		if(ListCleared != null) {
			ListCleared();
		}
	}

	void OnListVisibleAreaChanged(Vector2 visibleArea) {
		if(ListVisibleAreaChanged != null) {
			ListVisibleAreaChanged(visibleArea);
		}
	}
	
	void OnListCreated() {
		if(ListCreated != null) {
			ListCreated();
		}
	}
	#endregion
}
