/*
 * A menu window that moves through Closed, Opening, Open and Closing. It plays its own animation
 * and its children's in the order animationMode sets, and reports each state change to
 * MenuManager. Setup waits for PlacementManager's camera. Init then sets depth, placement,
 * animation start values and the child list, and registers the window. Open and Close subscribe
 * one-shot finish handlers; a transition settles only when the main animation and the children
 * have both reported, tracked by isAnimatingMain and isAnimatingChildren. While a transition runs,
 * a locking window blocks touches through DragObserver.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuWindow : MenuElement {
    [Serializable]
    public class WindowPlacementData {
        /// <summary>
        /// The screen edge and margin passed to PlacementManager to compute where the window sits
        /// while it is closed without a Move animation.
        /// </summary>
        public ScreenEdgePosition defaultOffscreenPosition = ScreenEdgePosition.Bottom;
        public Vector2 defaultOffscreenMargin;
        public bool useLocalPosition = true;
    }

    /// <summary>
    /// In the Sequential modes the children play after the main animation when opening and before
    /// it when closing; in the Simultaneous modes both run together. The OnlyEnable modes animate
    /// children only when opening; on close the main animation runs alone.
    /// </summary>
    public enum MenuAnimationMode {
        ChildrenSequential,
        ChildrenSimultaneous,
        ChildrenSequentialOnlyEnable,
        ChildrenSimultaneousOnlyEnable
    }

    public enum MenuState {
        Closed,
        Open,
        Closing,
        Opening
    }

    public WindowPlacementData defaultPlacementData;
    public MenuAnimationMode animationMode;
    public bool isDefault;
    public MenuWindowType windowType;
    public bool isLockingMenu = true;
    /// <summary>
    /// World z that SetDepth places the window at.
    /// </summary>
    public float guiZPosition;

    private Vector3 offscreenPosition;
    private Vector3 destinationPosition;

    private bool isOffscreen;
    private Camera cameraGUI;

    /// <summary>
    /// childAnimationCounter counts children that have finished; childAnimationCount is how many
    /// were started. When the two match, the children-finished event fires.
    /// </summary>
    private int childAnimationCounter = 0;
    private int childAnimationCount = 0;
    /// <summary>
    /// The two halves of a transition; whichever half finishes last completes the open or close.
    /// </summary>
    private bool isAnimatingMain;
    private bool isAnimatingChildren;
    /// <summary>
    /// True when at least one child element has a playable animation; set once in
    /// InitChildElements.
    /// </summary>
    private bool canAnimateChildren;
    private List<MenuElement> childElements = new List<MenuElement>();

    /// <summary>
    /// Records that this window turned touch blocking on, so OnDestroy can turn it back off.
    /// </summary>
    private bool isBlockingTouches;

    private BoxCollider boxCollider;
    private float minSizeX;

    public bool IsAnimating { get;private set; }

    public MenuState CurrentMenuState { get; private set; }

    /// <summary>
    /// True only when an animation is playable and includes a Move step; the animation then
    /// positions the window, and otherwise placement is set directly.
    /// </summary>
    public bool IsAnimationMovementDefined {
        get {
            return IsAnimationPlayable && gameObjectAnimation.IsTypeDefined(AnimationData.AnimationType.Move);
        }
    }

    /// <summary>
    /// Init needs the placement camera, so it runs now or when CameraLoaded fires.
    /// </summary>
    void Start() {
        if (PlacementManager.Instance.Cam != null) {
            this.Init();
        } else {
            PlacementManager.Instance.CameraLoaded += HandleCameraLoaded;
        }
    }

    /// <summary>
    /// Releases global touch blocking if this window still holds it, so destroying it
    /// mid-transition leaves input unlocked.
    /// </summary>
    void OnDestroy() {
        MenuManager.Instance.RemoveElement(this);
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;

        if (isLockingMenu && isBlockingTouches) {
            isBlockingTouches = false;
            DragObserver.BlockTouches = false;
        }
    }

    /// <summary>
    /// An open window is re-centered on the current camera after a scene load.
    /// </summary>
    void OnLevelWasLoaded(int i) {
        if (CurrentMenuState == MenuState.Open && PlacementManager.Instance.Cam != null) {
            this.ResetPlacementEnabled();
        }
    }

    /// <summary>
    /// One-shot: the handler unsubscribes itself before initializing.
    /// </summary>
    void HandleCameraLoaded() {
        PlacementManager.Instance.CameraLoaded -= HandleCameraLoaded;
        this.Init();
    }

    void Init() {
        base.Awake();

        // Order matters: depth and the on-camera position are set before SetupAnimation calls
        // InitStartValues, and only after that does SetDisabledPlacement hide the window.
        this.SetDepth();
        this.ResetPlacementEnabled();
        this.SetupAnimation();
        this.InitChildElements();

        this.boxCollider = GetComponent<BoxCollider>();
        if (this.boxCollider) {
            // The box collider is sized to cover the whole screen in world units.
            this.boxCollider.size = PlacementManager.Instance.ScreenWorldSize;
        }

        // Windows start hidden: rewound to the first frame of a Move animation, or otherwise
        // placed offscreen.
        this.SetDisabledPlacement();

        MenuManager.Instance.RegisterElement(this);
    }

    void SetupAnimation() {
        if (IsAnimationPlayable == false) {
            return;
        }

        gameObjectAnimation.InitStartValues();

        AnimationData animationMove = gameObjectAnimation.GetDataOfType(AnimationData.AnimationType.Move);

        // For a local-position move the target z is set to the window's current local z, so the
        // move does not change depth; with compensateLocalPosition the camera's local z is
        // subtracted.
        if (animationMove != null && animationMove.positionToType == AnimationData.PositionType.LocalPosition) {
            float zValue = transform.localPosition.z;

            if (animationMove.compensateLocalPosition) {
                zValue -= PlacementManager.Instance.Cam.transform.localPosition.z;
            }

            animationMove.positionTo.z = zValue;
        }
        

    }

    void SetDepth() {
        Vector3 pos = transform.position;
        // The two camera terms cancel, so z always ends up as guiZPosition; e.g. camera z -10 and
        // guiZPosition 5 give -10 + 15 = 5.
        pos.z = PlacementManager.Instance.Cam.transform.position.z + (this.guiZPosition - PlacementManager.Instance.Cam.transform.position.z);
        this.transform.position = pos;
    }

    void InitChildElements() {
        // GetComponentsInChildren also returns this window's own MenuElement, so it is removed
        // next.
        childElements.AddRange(GetComponentsInChildren<MenuElement>());
        childElements.Remove(this);
        canAnimateChildren = false;

        for (int i = 0 ; i < childElements.Count ; i++) {
            if (childElements[i].IsAnimationPlayable) {
                canAnimateChildren = true;
                break;
            }
        }
    }

    /// <summary>
    /// Playable children are counted before any starts, so HandleChildAnimation knows how many
    /// finish events to wait for; reversed plays are used when closing.
    /// </summary>
    void PlayChildrenAnimations(bool isReversed) {
        childAnimationCounter = 0;
        childAnimationCount = 0;
        for (int i = 0 ; i < this.childElements.Count ; i++) {
            if (this.childElements[i].IsAnimationPlayable) {
                childAnimationCount++;
            }
        }

        for (int i = 0 ; i < this.childElements.Count ; i++) {
            if (this.childElements[i].IsAnimationPlayable) {
                isAnimatingChildren = true;
                this.childElements[i].gameObjectAnimation.AnimationFinished += HandleChildAnimation;

                if (isReversed) {
                    this.childElements[i].gameObjectAnimation.PlayReverse();
                } else {
                    this.childElements[i].gameObjectAnimation.Play();
                }
            }
        }
    }

    /// <summary>
    /// Handlers come off before Stop, so the counter ignores these children from here on.
    /// </summary>
    void StopChildrenAnimation() {
        for (int i = 0 ; i < this.childElements.Count ; i++) {
            if (this.childElements[i].IsAnimationPlayable) {
                this.childElements[i].gameObjectAnimation.AnimationFinished -= HandleChildAnimation;
                this.childElements[i].gameObjectAnimation.Stop();
            }
        }

        isAnimatingChildren = false;
        childAnimationCounter = 0;
    }

    void RewindChildrenAnimation(bool isReversed) {
        for (int i = 0 ; i < this.childElements.Count ; i++) {
            if (this.childElements[i].IsAnimationPlayable) {
                if (isReversed) {
                    this.childElements[i].gameObjectAnimation.RewindReversed();
                } else {
                    this.childElements[i].gameObjectAnimation.Rewind();
                }
            }
        }
    }

    /// <summary>
    /// The children-finished event fires once, when the last expected child reports; e.g. with 3
    /// playable children it fires on the third call.
    /// </summary>
    void HandleChildAnimation(GameObjectAnimation obj) {
        obj.AnimationFinished -= HandleChildAnimation;
        childAnimationCounter++;

        if (childAnimationCounter == this.childAnimationCount) {
            isAnimatingChildren = false;
            OnChildrenAnimationsFinished();
        }
    }

    /// <summary>
    /// With nothing to animate the window opens at once. Otherwise any running transition is
    /// stopped, and the main animation and children start in the order animationMode sets.
    /// </summary>
    public void Open() {
        if (!canAnimateChildren && !IsAnimationPlayable) {
            OpenImmediate();
            return;
        }

        // Without a Move animation the window is centered on the camera before animating; a Move
        // animation supplies the position itself.
        if (!IsAnimationMovementDefined) {
            ResetPlacementEnabled();
        }

        StopCurrentAnimation();
        OnStartOpening();

        // isAnimatingMain is set before the children branch below, which reads it to decide
        // whether to lock touches and, in sequential mode, whether the children start now.
        if (IsAnimationPlayable) {
            IsAnimating = true;
            SetAnimationTouchDetectionState(false);

            isAnimatingMain = true;
            gameObjectAnimation.AnimationFinished += HandleMainOpeningAnimationFinished;
            gameObjectAnimation.Play();
        }

        if (!canAnimateChildren) {
            return;
        }

        if (animationMode == MenuAnimationMode.ChildrenSimultaneous || animationMode == MenuAnimationMode.ChildrenSimultaneousOnlyEnable) {
            if (!isAnimatingMain) {
                IsAnimating = true;
                SetAnimationTouchDetectionState(false);
            }

            ChildrenAnimationsFinished += HandleChildrenOpenAnimationFinished;
            PlayChildrenAnimations(false);
        }

        else if (animationMode == MenuAnimationMode.ChildrenSequential || animationMode == MenuAnimationMode.ChildrenSequentialOnlyEnable) {
            // Children are rewound to their start frame and wait there until
            // HandleMainOpeningAnimationFinished plays them.
            RewindChildrenAnimation(false);

            // Without a main animation nothing else will start the children, so they play now.
            if (!isAnimatingMain) {
                IsAnimating = true;
                SetAnimationTouchDetectionState(false);

                ChildrenAnimationsFinished += HandleChildrenOpenAnimationFinished;
                PlayChildrenAnimations(false);
            }
        }
    }

    /// <summary>
    /// Completes the opening only when the main animation has stopped; otherwise the main
    /// animation's handler completes it.
    /// </summary>
    void HandleChildrenOpenAnimationFinished() {
        ChildrenAnimationsFinished -= HandleChildrenOpenAnimationFinished;
        isAnimatingChildren = false;
        Debug.Log("ANIMATING CHILDREN DONE " + isAnimatingMain);
        if (!isAnimatingMain) {
            OpenAnimationFinished();
        }
    }

    /// <summary>
    /// In the sequential modes the children start only now; in the simultaneous modes the opening
    /// completes here only if the children are already done.
    /// </summary>
    void HandleMainOpeningAnimationFinished(GameObjectAnimation obj) {
        gameObjectAnimation.AnimationFinished -= HandleMainOpeningAnimationFinished;
        isAnimatingMain = false;

        if (canAnimateChildren) {
            if (animationMode == MenuAnimationMode.ChildrenSequential || animationMode == MenuAnimationMode.ChildrenSequentialOnlyEnable) {
                ChildrenAnimationsFinished += HandleChildrenOpenAnimationFinished;
                PlayChildrenAnimations(false);
            }

            else if (!isAnimatingChildren) {
                OpenAnimationFinished();
            }
        } else {
            OpenAnimationFinished();
        }
    }

    /// <summary>
    /// Shared end of every animated opening: unlocks touches and reports Open.
    /// </summary>
    void OpenAnimationFinished() {
        SetAnimationTouchDetectionState(true);
        IsAnimating = false;
        OnFinishedOpening();
    }

    /// <summary>
    /// Skips animation: with a Move animation it jumps to the last frame, and otherwise it centers
    /// the window on the camera.
    /// </summary>
    public void OpenImmediate() {
        OnStartOpening();

        if (IsAnimationMovementDefined) {
            gameObjectAnimation.SetLastFrame();
        } else {
            ResetPlacementEnabled();
        }

        OnFinishedOpening();
    }

    /// <summary>
    /// Only ChildrenSequential and ChildrenSimultaneous reverse the children. The main animation
    /// reverses now in every case except ChildrenSequential with animated children, where
    /// HandleChildrenAnimationsFinished starts it later.
    /// </summary>
    public void Close() {
        if (!canAnimateChildren && !IsAnimationPlayable) {
            CloseImmediate(); return;
        }

        StopCurrentAnimation();
        OnStartClosing();

        if (canAnimateChildren && (animationMode == MenuAnimationMode.ChildrenSequential || animationMode == MenuAnimationMode.ChildrenSimultaneous)) {
            IsAnimating = true;
            SetAnimationTouchDetectionState(false);

            isAnimatingChildren = true;
            ChildrenAnimationsFinished += HandleChildrenAnimationsFinished;
            PlayChildrenAnimations(true);
        }

        if ((canAnimateChildren == false || animationMode == MenuAnimationMode.ChildrenSimultaneous || animationMode == MenuAnimationMode.ChildrenSimultaneousOnlyEnable || animationMode == MenuAnimationMode.ChildrenSequentialOnlyEnable) && IsAnimationPlayable == true) {
            // Touches are already locked if the children started above.
            if (!isAnimatingChildren) {
                IsAnimating = true;
                SetAnimationTouchDetectionState(false);
            }

            isAnimatingMain = true;
            gameObjectAnimation.AnimationFinished += HandleMainAnimationCloseFinished;
            gameObjectAnimation.PlayReverse();
        } else if (!IsAnimationPlayable && (animationMode == MenuAnimationMode.ChildrenSimultaneousOnlyEnable || animationMode == MenuAnimationMode.ChildrenSequentialOnlyEnable)) {
            CloseAnimationFinished();
        }
    }

    /// <summary>
    /// In ChildrenSequential the main animation reverses only after the children. With no main
    /// animation the window is placed closed and finished directly; in the other modes the close
    /// completes here only if the main animation is done.
    /// </summary>
    void HandleChildrenAnimationsFinished() {
        ChildrenAnimationsFinished -= HandleChildrenAnimationsFinished;
        isAnimatingChildren = false;

        if (animationMode == MenuAnimationMode.ChildrenSequential) {
            if (this.IsAnimationPlayable) {
                isAnimatingMain = true;
                gameObjectAnimation.AnimationFinished += HandleMainAnimationCloseFinished;
                gameObjectAnimation.PlayReverse();
            } else {
                CloseImmediate();
                CloseAnimationFinished();
            }
        } else {
            if (!isAnimatingMain) {
                CloseAnimationFinished();
            }
        }
    }

    /// <summary>
    /// Completes the close only when the children are also done.
    /// </summary>
    void HandleMainAnimationCloseFinished(GameObjectAnimation obj) {
        gameObjectAnimation.AnimationFinished -= HandleMainAnimationCloseFinished;
        isAnimatingMain = false;

        if (!isAnimatingChildren) {
            CloseAnimationFinished();
        }
    }

    /// <summary>
    /// Without a Move animation the window is moved offscreen here; with one, the animation sets
    /// the position.
    /// </summary>
    void CloseAnimationFinished() {
        if (!IsAnimationMovementDefined) {
            ResetPlacementDisabled();
        }

        SetAnimationTouchDetectionState(true);
        IsAnimating = false;
        OnFinishedClosing();
    }

    /// <summary>
    /// Aborting a transition settles it in state terms: its pending handlers are removed and the
    /// Opening or Closing state is reported as finished, so the new Open or Close starts from Open
    /// or Closed.
    /// </summary>
    void StopCurrentAnimation() {
        if (IsAnimating) {
            StopChildrenAnimation();
            IsAnimating = false;
            isAnimatingMain = false;
            SetAnimationTouchDetectionState(true);

            // The main and children-finished handlers are removed here; per-child handlers are
            // dropped in StopChildrenAnimation.
            if (CurrentMenuState == MenuWindow.MenuState.Opening) {
                gameObjectAnimation.AnimationFinished -= HandleMainOpeningAnimationFinished;
                ChildrenAnimationsFinished -= HandleChildrenOpenAnimationFinished;
                OnFinishedOpening();

            } else if (CurrentMenuState == MenuWindow.MenuState.Closing) {
                gameObjectAnimation.AnimationFinished -= HandleMainAnimationCloseFinished;
                ChildrenAnimationsFinished -= HandleChildrenAnimationsFinished;
                OnFinishedClosing();
            }
        }
    }

    public void CloseImmediate() {
        this.OnStartClosing();
        this.SetDisabledPlacement();
        this.OnFinishedClosing();
    }

    /// <summary>
    /// Moves the window to the camera's x and y while keeping the window's own z.
    /// </summary>
    void ResetPlacementEnabled() {
        Vector3 pos = PlacementManager.Instance.Cam.transform.position;
        pos.z = this.transform.position.z;
        this.transform.position = pos;
    }

    void SetDisabledPlacement() {
        if (IsAnimationMovementDefined) {
            gameObjectAnimation.Rewind();
        } else {
            ResetPlacementDisabled();
        }
    }

    public void ResetPlacementDisabled() {
        // Asks PlacementManager for the configured screen-edge position from the window's collider
        // bounds and margin; the object must have a Collider for this call.
        Vector3 offscreenPos = PlacementManager.Instance.GetScreenEdgePosition(this.defaultPlacementData.defaultOffscreenPosition, this.transform, this.transform.localPosition, this.GetComponent<Collider>().bounds, this.defaultPlacementData.defaultOffscreenMargin, this.defaultPlacementData.useLocalPosition, false);
        this.transform.localPosition = offscreenPos;
    }

    /// <summary>
    /// Only windows with isLockingMenu change the global DragObserver.BlockTouches flag; false
    /// blocks touches and true releases them.
    /// </summary>
    void SetAnimationTouchDetectionState(bool state) {
        if (this.isLockingMenu) {
            this.isBlockingTouches = !state;
            DragObserver.BlockTouches = !state;
        }
    }


    /// <summary>
    /// These four methods set CurrentMenuState and notify MenuManager when one exists;
    /// StopCurrentAnimation relies on the state they set.
    /// </summary>
    void OnStartClosing() {
        CurrentMenuState = MenuWindow.MenuState.Closing;
        if (MenuManager.Instance != null) {
            MenuManager.Instance.OnMenuClose(this);
        }
    }

    void OnStartOpening() {
        CurrentMenuState = MenuWindow.MenuState.Opening;
        if (MenuManager.Instance != null) {
            MenuManager.Instance.OnMenuOpen(this);
        }
    }

    void OnFinishedClosing() {
        CurrentMenuState = MenuWindow.MenuState.Closed;
        if (MenuManager.Instance != null) {
            MenuManager.Instance.OnMenuClosed(this);
        }
    }

    void OnFinishedOpening() {
        CurrentMenuState = MenuWindow.MenuState.Open;
        if (MenuManager.Instance != null) {
            MenuManager.Instance.OnMenuOpened(this);
        }
    }

    /// <summary>
    /// Raised by HandleChildAnimation once every started child has finished; the open and close
    /// handlers each subscribe to it for one use.
    /// </summary>
    private event Action ChildrenAnimationsFinished;
    void OnChildrenAnimationsFinished() {
        if (ChildrenAnimationsFinished != null) {
            ChildrenAnimationsFinished();
        }
    }
}
