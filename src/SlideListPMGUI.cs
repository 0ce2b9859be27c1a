/*
 * Scrolls a list of elements along one axis inside a visible area by moving a generated child
 * object, named Parent, that holds them. Drags reported by ObserverCollider events, from this
 * object and from every added element's observer colliders, shift a desired position. Each frame
 * Update lerps the parent toward that position, and on release SnapList clamps it to the content
 * ends or to a whole page, depending on snapMode. AddElement lays out elements either one page
 * apart or by their sizes plus a margin, then recomputes the bounds and whether scrolling is
 * possible. Awake has to run before AddElement because it creates the parent and the integer axis
 * and direction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AlignmentPMGUI = Alignment;
using DirectionPMGUI = Direction;
using DragObserverPMGUI = DragObserver;
using ListElementPMGUI = ListElement;
using ObserverColliderPMGUI = ObserverCollider;
using ObserverTouchPMGUI = ObserverTouch;
/// <summary>
/// Works with ListElementPMGUI. Fits collider to the visible area of the list.
/// </summary>
[RequireComponent (typeof(BoxCollider))]
[RequireComponent(typeof(ObserverColliderPMGUI))]
public class SlideListPMGUI : MonoBehaviour
{
    /// <summary>
    /// Width and height of the window in local units; in CurrentPage mode the value on the list
    /// axis is also the page size. Assigning the field directly skips the collider, blocker and
    /// event updates that the property setter performs.
    /// </summary>
    public Vector2 visibleArea = new Vector2 (175, 118);
	
	public bool matchColliderToVisibleArea = true;
	public event Action BeginMove;
    public event Action<int> FocusChange;
    public event Action<ListElementPMGUI> ElementAdded;
    public event Action ListCleared;
    public event Action<Vector2> ListVisibleAreaChanged;
    public AlignmentPMGUI alignment;
    public DirectionPMGUI direction;
    public bool createBlockingColliders = true;
    /// <summary>
    /// Together is the only mode, and MoveElements acts only on it.
    /// </summary>
    public SlideMode slideMode;
    public enum SlideMode
    {
        Together,
    }
    /// <summary>
    /// SnapList has no case for None, so with None the list stays where the finger released it.
    /// </summary>
    public SnapMode snapMode = SnapMode.CurrentPage;
    public enum SnapMode
    {
        None,
        CurrentPage,
        ListBounds
    }
    /// <summary>
    /// Gap between neighbouring elements, used only by the ListBounds layout.
    /// </summary>
    public float elementMargin = 1.0F;
    /// <summary>
    /// Depth given to every element through the z of its local position.
    /// </summary>
    public float depthElementOffset = -0.2F;
    public List<ListElementPMGUI> elements = new List<ListElementPMGUI> ();
    public Vector2 VisibleArea {
        get {
            return visibleArea;
        }
        set {
            if (visibleArea != value) {
                visibleArea = value;
				if (matchColliderToVisibleArea) {
					SetBoxCollider ();
				}
                // blockingColliders stays null until Start has created it, so a change made
                // earlier skips the blockers.
                if (createBlockingColliders && blockingColliders != null) {
                    SetBlockers ();
                }
                OnListVisibleAreaChanged (visibleArea);
            }
        }
    }
    /// <summary>
    /// The alignment value is used directly as a vector component index. intDirection carries the
    /// layout sign, inverted for vertical lists by SetIntEnums.
    /// </summary>
    private int intAlignment;
    private int intDirection;
    private ObserverColliderPMGUI observerCollider;
    private BoxCollider boxCollider;
    public BoxCollider BoxCol {
        get {
            if (boxCollider == null) {
                // The result of GetComponent<Collider> is cast to BoxCollider, relying on the
                // required BoxCollider being the one found.
                boxCollider = (BoxCollider)GetComponent<Collider>();
            }
            return boxCollider;
        }
    }
    private BoxCollider[] blockingColliders;
    /// <summary>
    /// Lerp rate per second of real time; CalculateMovementSpeed resets slideSpeed to this value
    /// every frame.
    /// </summary>
    private float slideSpeedBase = 10.0F;
    private float slideSpeed;
    /// <summary>
    /// desiredPosition is the parent's target local position, moved by drags, snapping,
    /// SetCurrentElement and placement resets. currentPosition is what MoveListTogether writes to
    /// the parent.
    /// </summary>
    private Vector3 desiredPosition;
    private Vector3 currentPosition;
    private Vector3 offset;
    /// <summary>
    /// Last drag delta divided by the real time since the previous sample; above
    /// changeFingerVelocity, a release counts as a flick to the neighbouring page.
    /// </summary>
    private float fingerVelocity;
    private float fingerDistance;
    private float changeFingerVelocity = 30.0F;
    /// <summary>
    /// Page index at drag start; a flick moves one page away from it.
    /// </summary>
    private int startingFocusedElement;
    private float previousRealTime;
    private float realTime;
    /// <summary>
    /// Limits for desiredPosition on the list axis, written by SetMovementBounds on each
    /// AddElement.
    /// </summary>
    private float sliderPositionMin;
    private float sliderPositionMax;
    private bool isMoving;
    public Transform parent;
    /// <summary>
    /// True until the first AddElement recomputes it, so drags are accepted before any element
    /// exists.
    /// </summary>
    private bool hasEnoughElementsForMovement = true;
    /// <summary>
    /// When true, drag handlers do nothing and SetCurrentElement(int) jumps without animating.
    /// </summary>
    private bool blockMoving;
    protected void Awake()
    {
		
        if (matchColliderToVisibleArea) {
            SetBoxCollider ();
        }
        // The parent has to exist before any AddElement call, which reparents elements under it.
        CreateParent ();
        SetIntEnums ();
        blockMoving = false;
    }

    private void Start ()
    {
        // Wiring the drag events and blockers here, after every Awake, lets
        // DragObserverPMGUI.Instance be ready for SetBlockers; OnFocusChange then reports the
        // starting page.
        SetupColliders ();
        if (createBlockingColliders) {
            CreateBlockingColliders ();
        }
        OnFocusChange ();
    }

    private void Update ()
    {
        // realtimeSinceStartup ignores Time.timeScale, so the list keeps sliding when the game is
        // paused.
        MoveList ();
    }
	
	private void OnDrawGizmos() {
		// Draws the visible rectangle centred on the world position at this object's z, ignoring
		// rotation and scale.
		UtilPMGUI.DrawRect(new Rect(transform.position.x + -visibleArea.x/2, transform.position.y + -visibleArea.y/2, visibleArea.x, visibleArea.y), Color.green, this.transform.position.z);

    }
    private void HandleObserverColliderBeginMove (ObserverTouchPMGUI touch)
    {
        if (!blockMoving && hasEnoughElementsForMovement) {
            previousRealTime = Time.realtimeSinceStartup;
            fingerVelocity = 0;
            isMoving = true;
            startingFocusedElement = CalculateCurrentElement ();
            OnBeginMove ();
        }
    }

    private void HandleObserverColliderMoving (ObserverTouchPMGUI touch)
    {
        if (!blockMoving && hasEnoughElementsForMovement) {
            offset = Vector3.zero;
            offset [intAlignment] = touch.deltaWorldPosition [intAlignment];
            desiredPosition += offset;
            // Example: a 3-unit delta 0.05 s after the previous sample gives 60, which is above
            // the flick threshold of 30.
            fingerVelocity = offset [intAlignment] / (Time.realtimeSinceStartup - previousRealTime);
            fingerDistance += offset [intAlignment];
            previousRealTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Snapping runs before isMoving is cleared; once it is false, ApplyPositionLerp can finish the
    /// move exactly and raise FocusChange.
    /// </summary>
    private void HandleObserverColliderEndMove (ObserverTouchPMGUI touch)
    {
        if (!blockMoving && hasEnoughElementsForMovement) {
            SnapList ();
            isMoving = false;
            fingerDistance = 0;
        }
    }

    private void MoveList ()
    {
        ApplyPositionLerp ();
        MoveElements ();
    }

    private void MoveElements ()
    {
        if (slideMode == SlideMode.Together) {
            MoveListTogether ();
        }
    }

    private void SnapList ()
    {
        switch (snapMode) {
		case SnapMode.CurrentPage: 
			ClampPositionToPage ();
			break;
        case SnapMode.ListBounds:
            ClampPositionToBounds();
            break;
        }
    }

    /// <summary>
    /// The lerp factor is the real time since the last call times slideSpeed, so a 0.016 s frame at
    /// speed 10 covers 16% of the remaining distance. Lerp clamps the factor, so the first call
    /// after startup, with realTime still 0, or any frame over 0.1 s, jumps straight to the target.
    /// Within 0.05 units the position snaps exactly unless a drag is in progress.
    /// </summary>
    private void ApplyPositionLerp ()
    {
        CalculateMovementSpeed ();
        float distanceToDesired = Mathf.Abs (parent.localPosition [intAlignment] - desiredPosition [intAlignment]);
        if (distanceToDesired > .05F) {
            currentPosition = Vector3.Lerp (parent.localPosition, desiredPosition, (Time.realtimeSinceStartup - realTime) * slideSpeed);
        } else {
            if (!isMoving)
                currentPosition = desiredPosition;
        }
        // FocusChange fires on every frame the settling list is between 0.05 and 2 units from the
        // target, so listeners can receive the same page several times.
        if (!isMoving && distanceToDesired < 2 && distanceToDesired > .05F) {
            OnFocusChange ();
        }
        realTime = Time.realtimeSinceStartup;
    }

    private void MoveListTogether ()
    {
        if (parent.localPosition != currentPosition) {
            parent.localPosition = currentPosition;
        }
    }

    private void CalculateMovementSpeed ()
    {
        PositionOutOfBoundsDistance (desiredPosition);
        slideSpeed = slideSpeedBase;
    }

    /// <summary>
    /// Distance past the nearer bound, or 0 inside; with a minimum of -300, a position of -320
    /// gives 20.
    /// </summary>
    private float PositionOutOfBoundsDistance (Vector3 position)
    {
        if (position [intAlignment] < sliderPositionMin) {
            return Mathf.Abs (sliderPositionMin - position [intAlignment]);
        } else if (position [intAlignment] > sliderPositionMax) {
            return Mathf.Abs (sliderPositionMax - position [intAlignment]);
        }
        return 0;
    }

    /// <summary>
    /// Returns whether a clamp happened, so page snapping is skipped when the release is past
    /// either end.
    /// </summary>
    private bool ClampPositionToBounds ()
    {
        if (desiredPosition [intAlignment] < sliderPositionMin) {
            desiredPosition [intAlignment] = sliderPositionMin;
            return true;
        } else if (desiredPosition [intAlignment] > sliderPositionMax) {
            desiredPosition [intAlignment] = sliderPositionMax;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inside the bounds the target page is the rounded position divided by the page size, or,
    /// after a flick, the drag-start page plus the sign of the velocity. Page numbers carry the
    /// sign of -intDirection, so correctionCoef makes them positive for the clamp. With 3 elements,
    /// intDirection 1, start page -2 and a negative flick: -3 becomes 3, clamps to 2, and returns
    /// as -2.
    /// </summary>
    private void ClampPositionToPage ()
    {
        if (!ClampPositionToBounds ()) {
            int targetPage = CalculateCurrentElement ();
            if (Mathf.Abs (fingerVelocity) > changeFingerVelocity) {
                targetPage = startingFocusedElement + (int)Mathf.Sign (fingerVelocity);
                int correctionCoef = (int)Mathf.Sign (-intDirection);
                targetPage = Mathf.Clamp (targetPage * correctionCoef, 0, elements.Count - 1) * correctionCoef;
            }
            desiredPosition [intAlignment] = targetPage * visibleArea [intAlignment];
        }
    }

    /// <summary>
    /// lastElementPosition is the newest element's local position on the axis. In CurrentPage with
    /// page width 175, 3 elements and intDirection 1, the last element sits at 350, so min is -350
    /// and max is 0. ListBounds puts the first element's outer edge on one edge of the visible area
    /// and the last element's outer edge on the other: with a width of 175 and a first element of
    /// size 50, max is -87.5 + 25 = -62.5.
    /// </summary>
    private void SetMovementBounds (float lastElementPosition)
    {
        switch (snapMode) {
        case SnapMode.CurrentPage:
            if (intDirection < 0) {
                sliderPositionMax = -lastElementPosition;
                sliderPositionMin = 0;
            } else {
                sliderPositionMax = 0;
                sliderPositionMin = -lastElementPosition;
            }
            break;
        case SnapMode.ListBounds:
            if (intDirection < 0) {
                sliderPositionMin = VisibleArea [intAlignment] / 2 + intDirection * elements[0].Size[intAlignment]/2;
                sliderPositionMax = -lastElementPosition - VisibleArea [intAlignment] / 2 - intDirection * elements [elements.Count - 1].Size [intAlignment] / 2;
            } else {
                sliderPositionMax = (-VisibleArea [intAlignment]) / 2 + intDirection * elements[0].Size[intAlignment]/2;
                sliderPositionMin = -lastElementPosition + VisibleArea [intAlignment] / 2 - intDirection * elements [elements.Count - 1].Size [intAlignment] / 2;
            }
            break;
        }
    }

    /// <summary>
    /// CurrentPage needs at least two pages to scroll, ListBounds needs content longer than the
    /// visible area, and other modes keep the previous value. Example: two elements of size 50 at 0
    /// and 51 give 51 + 25 + 25 = 101, which is below 175, so dragging is disabled.
    /// </summary>
    private void SetMovementBlock()
    {
        switch (snapMode)
        {
            case SnapMode.CurrentPage:
                hasEnoughElementsForMovement = elements.Count > 1;
                break;
            case SnapMode.ListBounds:
                if (elements.Count > 0)
                {
                    ListElementPMGUI firstElement = elements[0];
                    ListElementPMGUI lastElement = elements[elements.Count - 1];

                    // The span runs from centre to centre and then adds half the sizes of both edge
                    // elements, so scrolling is turned on only when the content is longer than the
                    // visible area.
                    float totalSize = Mathf.Abs(firstElement.transform.localPosition[intAlignment] - lastElement.transform.localPosition[intAlignment]);
                    totalSize += firstElement.Size[intAlignment] / 2 + lastElement.Size[intAlignment] / 2;

                    hasEnoughElementsForMovement = totalSize > VisibleArea[intAlignment];
                }
                else
                {
                    hasEnoughElementsForMovement = false;
                }

                break;
        }
    }

    /// <summary>
    /// Rounds the target position to a page index whose sign follows the layout, so -1.49 pages
    /// from -260 / 175 gives -1; callers take Abs to get an element index. It divides by
    /// visibleArea even in ListBounds mode.
    /// </summary>
    public int CalculateCurrentElement ()
    {
        return Mathf.RoundToInt (desiredPosition [intAlignment] / visibleArea [intAlignment]);
    }
    
    public void AddElement (ListElementPMGUI element)
    {
        element.transform.parent = parent;
        Vector3 newLocalPosition = Vector3.forward * depthElementOffset;
        switch (snapMode) {
            case SnapMode.CurrentPage:
                // Example: the third element in CurrentPage with width 175 and intDirection -1
                // goes to -350.
                newLocalPosition[intAlignment] = visibleArea[intAlignment] * elements.Count * intDirection;
                break;
            case SnapMode.ListBounds:
                if (elements.Count == 0)
                {
                    newLocalPosition[intAlignment] = 0;
                }
                else
                {
                    ListElementPMGUI lastElement = elements[elements.Count - 1];
                    // Example: after an element at 0 of size 50, a new element of size 30 with
                    // margin 1 goes to 0 + (25 + 1 + 15) = 41 in the layout direction.
                    newLocalPosition[intAlignment] = lastElement.transform.localPosition[intAlignment] + (lastElement.Size[intAlignment] / 2 + elementMargin + element.Size[intAlignment] / 2) * intDirection;
                }
                break;
        }

        // The element is added before SetMovementBounds, which in ListBounds reads the last
        // entry's size, and its position is set before SetMovementBlock, which reads element
        // transforms.
        elements.Add (element);
        SetMovementBounds (newLocalPosition[intAlignment]);
        element.transform.localPosition = newLocalPosition;
        SetMovementBlock();
        UtilPMGUI.MoveToLayer(element.transform, gameObject.layer);
        // Hooking the element's own observer colliders lets a drag that starts on an element
        // scroll the list.
        SetUpelementsColliders(element);
        ResetSliderPlacement();
        OnElementAdded(element);

    }

    /// <summary>
    /// Sets both positions to the start bound, max for a positive direction and min for a negative
    /// one, then runs one MoveList step. ApplyPositionLerp recomputes currentPosition from the
    /// parent, so the parent may still approach the start over later frames.
    /// </summary>
    private void ResetSliderPlacement()
    {
        if (intDirection < 0)
        {
            currentPosition[intAlignment] = sliderPositionMin;
            desiredPosition[intAlignment] = sliderPositionMin;
        }
        else
        {
            currentPosition[intAlignment] = sliderPositionMax;
            desiredPosition[intAlignment] = sliderPositionMax;
        }

        MoveList();
    }


    public void SetCurrentElement(int element)
    {
        if (blockMoving)
        {
            SetCurrentElement(element, false);
        }
        else
        {
            SetCurrentElement(element, true);
        }
    }

    /// <summary>
    /// Example: element 2 with intDirection 1 and width 175 becomes page -2, so the target is -350.
    /// BeginMove is raised even without a drag. When animating, FocusChange comes from
    /// ApplyPositionLerp as the list settles, and ListBounds limits are not applied.
    /// </summary>
    public void SetCurrentElement(int element, bool animate)
    {
        // Indices outside 0..Count-1 are clamped; an empty list clamps to -1, which gives page -1
        // times -direction, that is page +direction.
        element = Mathf.Clamp(element, 0, elements.Count - 1) * -intDirection;
        desiredPosition[intAlignment] = element * visibleArea[intAlignment];
        OnBeginMove();
        if (!animate)
        {
            currentPosition[intAlignment] = desiredPosition[intAlignment];
            MoveElements();
            OnFocusChange();
        }
    }

    public void SwitchToElementByOne(int direction)
    {
        // Mathf.Sign(0) is 1, so a direction of 0 moves forward; from element 1, a direction of -5
        // gives element 0.
        SetCurrentElement(Mathf.Abs(CalculateCurrentElement()) + (int)Mathf.Sign(direction));
    }

    public void ClearList ()
    {
        foreach (ListElementPMGUI element in elements) {
            // Destroy takes effect at the end of the frame, while the list is emptied and the
            // position reset to 0 on the axis at once.
            Destroy (element.gameObject);
        }
        elements.Clear ();
		currentPosition[intAlignment] = desiredPosition[intAlignment] = 0;
        MoveElements ();
        OnListCleared ();
    }

    private void SetUpelementsColliders (ListElementPMGUI element)
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so colliders
        // under inactive children are not hooked.
        ObserverColliderPMGUI[] observerColliders = element.GetComponentsInChildren<ObserverColliderPMGUI>();
        foreach (ObserverColliderPMGUI observerCollider in observerColliders)
        {
            SetColliderEvents(observerCollider);
        }
    }

    public void DisconnectElementsColliders (ListElementPMGUI element)
    {
        ObserverColliderPMGUI[] observerColliders = element.GetComponentsInChildren<ObserverColliderPMGUI>();
        foreach (ObserverColliderPMGUI observerCollider in observerColliders)
        {
            RemoveColliderEvents(observerCollider);
        }
    }

    #region Blockers

    private void CreateBlockingColliders ()
    {
        GameObject go = new GameObject ("CollisionBlockers");
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        CreateBlockers (go.transform);
        SetBlockers ();
    }

    /// <summary>
    /// Each of the two blockers gets a BoxCollider and an ObserverCollider, sits on this object's
    /// layer, and is placed under the given holder at identity.
    /// </summary>
    private void CreateBlockers (Transform parent)
    {
        blockingColliders = new BoxCollider[2];
        for (int i = 0; i < 2; i++) {
            GameObject go = new GameObject ("CollisionBlocker" + (i + 1).ToString (), new Type[]{ typeof(BoxCollider),typeof(ObserverColliderPMGUI) });
            go.layer = gameObject.layer;
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            blockingColliders [i] = go.GetComponent<BoxCollider> ();
        }
    }

    private void SetBlockers ()
    {
        Camera cam = DragObserverPMGUI.Instance.Cam;
        // orthographicSize is half the camera's view height; for a horizontal list it is scaled by
        // the screen aspect to give half the width. Example: 160 on a 16:9 screen gives about
        // 284.4.
        float blockersSize = cam.orthographicSize;
        if (alignment == AlignmentPMGUI.Horizontal) {
            blockersSize *= (float)Screen.width / Screen.height;
        }
        // Each blocker spans from an edge of the visible area to the screen edge on its side,
        // shifted by this object's local position. With 284.4, position 0 and width 175, both are
        // 284.4 - 87.5 = 196.9 long.
        float dimension1Size = blockersSize + transform.localPosition [intAlignment] - VisibleArea [intAlignment] / 2;
        float dimension2Size = blockersSize - transform.localPosition [intAlignment] - VisibleArea [intAlignment] / 2;
		
        // The other of the first two axes: 0 gives 1 and 1 gives 0; on that axis the blockers
        // match the visible area.
        int positionSecondaryDimension = ((intAlignment + 1) % 2);
        Vector3 newBoundsSize1 = new Vector3 ();
        newBoundsSize1 [intAlignment] = dimension1Size;
        newBoundsSize1 [positionSecondaryDimension] = VisibleArea [positionSecondaryDimension];
        Vector3 newBoundsSize2 = new Vector3 ();
        newBoundsSize2 [intAlignment] = dimension2Size;
        newBoundsSize2 [positionSecondaryDimension] = VisibleArea [positionSecondaryDimension];
	blockingColliders [0].size = newBoundsSize1;
        blockingColliders [1].size = newBoundsSize2;
		
        int directionInverter = 1;
        if (alignment == AlignmentPMGUI.Vertical) {
            directionInverter = -1;
        }

        Vector3 newLocalPos = Vector3.zero;
        newLocalPos.z = -.9F;
        // The centres sit half a blocker plus half the visible area away, on opposite sides; for
        // vertical lists the sides are swapped.
        newLocalPos [intAlignment] = directionInverter * (blockingColliders [0].size [intAlignment] / 2 + VisibleArea [intAlignment] / 2);
        newLocalPos [positionSecondaryDimension] = 0;
        blockingColliders [0].transform.localPosition = newLocalPos;
        newLocalPos [intAlignment] = -directionInverter * (blockingColliders [1].size [intAlignment] / 2 + VisibleArea [intAlignment] / 2);
        newLocalPos [positionSecondaryDimension] = 0;
        blockingColliders [1].transform.localPosition = newLocalPos;
    }
    #endregion
    #region Colliders

    private void SetupColliders ()
    {
        observerCollider = GetComponent<ObserverColliderPMGUI> ();
        observerCollider.cancelOnExitCollider = false;
        SetColliderEvents (observerCollider);
    }

    private void SetColliderEvents (ObserverColliderPMGUI collider)
    {
        // Each call adds the handlers again, so hooking the same collider twice doubles every drag
        // update.
        collider.cancelOnExitCollider = false;
        collider.BeginMove += new ObserverColliderPMGUI.ObserverColliderTouchEventHandler (HandleObserverColliderBeginMove);
        collider.Moving += new ObserverColliderPMGUI.ObserverColliderTouchEventHandler (HandleObserverColliderMoving);
        collider.EndMove += new ObserverColliderPMGUI.ObserverColliderTouchEventHandler (HandleObserverColliderEndMove);
    }

    public void RemoveColliderEvents (ObserverColliderPMGUI collider)
    {
        // Delegates built from the same method on the same instance compare equal, so these
        // removals detach the handlers that SetColliderEvents added.
        collider.BeginMove -= new ObserverColliderPMGUI.ObserverColliderTouchEventHandler (HandleObserverColliderBeginMove);
        collider.Moving -= new ObserverColliderPMGUI.ObserverColliderTouchEventHandler (HandleObserverColliderMoving);
        collider.EndMove -= new ObserverColliderPMGUI.ObserverColliderTouchEventHandler (HandleObserverColliderEndMove);
    }

    private void SetBoxCollider ()
    {
        // A flat, centred box with zero depth matching the visible area.
        BoxCol.size = new Vector3 (visibleArea.x, visibleArea.y, 0);
        BoxCol.center = Vector3.zero;
    }
    #endregion
    #region Helper Calculations
    private void SetIntEnums ()
    {
        // Example: if (int)direction is 1, intDirection is 1 for horizontal lists and -1 for
        // vertical ones.
        intAlignment = (int)alignment;
        if (alignment == AlignmentPMGUI.Horizontal) {
            intDirection = (int)direction;
        } else {
            intDirection = 0 - (int)direction;
        }
    }
    #endregion
    #region Creating Parent Object
    private void CreateParent ()
    {
        // Elements live under this child, so moving it scrolls them together while this object's
        // collider and blockers stay put.
        GameObject go = new GameObject ("Parent");
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        parent = go.transform;
    }
    #endregion
    #region Event Handlers

    /// <summary>
    /// Raised at every drag start and on every SetCurrentElement call.
    /// </summary>
    void OnBeginMove ()
    {
        if (BeginMove != null) {
            BeginMove ();
        }
    }

    public void OnFocusChange ()
    {
        if (FocusChange != null) {
            // Reports the absolute page index, so listeners get a non-negative element number
            // whatever the layout sign.
            FocusChange(Mathf.Abs(CalculateCurrentElement()));
        }
    }

    void OnElementAdded (ListElementPMGUI element)
    {
        if (ElementAdded != null) {
            ElementAdded (element);
        }
    }

    void OnListCleared ()
    {
        // Raised after the destroys are scheduled and the position is reset to 0.
        if (ListCleared != null) {
            ListCleared ();
        }
    }

    void OnListVisibleAreaChanged (Vector2 visibleArea)
    {
        // Raised from the VisibleArea setter after the collider and blockers have been resized.
        if (ListVisibleAreaChanged != null) {
            ListVisibleAreaChanged (visibleArea);
        }
    }
    #endregion
}
