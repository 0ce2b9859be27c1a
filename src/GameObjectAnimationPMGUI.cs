/*
 * Tweens its own transform's position, scale and rotation from per-type settings in animationData.
 * Each play rebuilds one container per used type from start values captured in Awake. A coroutine
 * then feeds an elapsed time into every container each frame until all report done, looping or
 * ping-ponging if asked. Reversed variants set isReversed only around the synchronous rebuild,
 * which swaps each container's from and to values. Events report a natural finish, each loop or
 * ping-pong cycle, and an explicit Stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AnimationContainersPMGUI = AnimationContainers;
using BoundsObjectPMGUI = BoundsObject;

public class GameObjectAnimationPMGUI : MonoBehaviour
{
    public event Action<GameObjectAnimationPMGUI> AnimationFinished;
    public event Action<GameObjectAnimationPMGUI> AnimationCycleFinished;
    public event Action<GameObjectAnimationPMGUI> AnimationStopped;

    public int sceneIconId = -999;

    public enum AnimationWrapMode
    {
        None,
        Loop,
        PingPong
    }

    public enum ActionOnAwake
    {
        None,
        Play,
        Rewind,
        Hide
    }

    /// <summary>
    /// Seconds the player waits, in the chosen time base, before the first frame is computed; the
    /// wait is not repeated on later loop cycles.
    /// </summary>
    public float startDelay = 0f;

    /// <summary>
    /// Animation time last fed to the containers, in the same seconds as animationTime.
    /// </summary>
    public float CurrentTime
    {
        get;
        private set;
    }

    public AnimationWrapMode wrapMode = AnimationWrapMode.None;

    public ActionOnAwake actionOnAwake = ActionOnAwake.None;

    public float animationTime = 0.5f;

    public bool IsPlaying { get; private set; }
    public bool IsPaused { get; private set; }

    /// <summary>
    /// True when animationData has any entries at all, whether or not any entry is marked used.
    /// </summary>
    public bool IsDefined { get { return (animationData.Length > 0); } }

    /// <summary>
    /// Multiplier read once when a play starts; negative values run from animationTime back toward
    /// zero, and zero leaves CurrentTime unchanged.
    /// </summary>
    public float Speed { get; set; }

    public BoundsObjectPMGUI boundsObject;

    /// <summary>
    /// RealTime, the default, uses realtimeSinceStartup, so animations keep running while
    /// Time.timeScale is zero; GameTime follows Time.time.
    /// </summary>
    public AnimationContainersPMGUI.TimeMode timeMode = AnimationContainersPMGUI.TimeMode.RealTime;

    List<AnimationContainersPMGUI.AnimationContainer> animations = new List<AnimationContainersPMGUI.AnimationContainer>();

    public AnimationDataPMGUI[] animationData;

    bool isReversed = false;

    void Awake()
    {
        Speed = 1f;
        // Skipped if InitStartValues already ran, so the values captured earlier are kept.
        if (!startValuesInitialized)
        {
            InitStartValues();
        }

        switch (actionOnAwake)
        {
            case ActionOnAwake.Play:
                Play();
                break;
            case ActionOnAwake.Rewind:
                Rewind();
                break;
            case ActionOnAwake.Hide:
                Hide();
                break;
        }
    }

    float GameTime
    {
        get
        {
            switch (timeMode)
            {
                case AnimationContainersPMGUI.TimeMode.GameTime:
                    return Time.time;
                default:
                    return Time.realtimeSinceStartup;
            }
        }
    }

    #region Start Values

    bool startValuesInitialized = false;

    Vector3 startLocalPosition;
    Vector3 startPosition;
    Vector3 startLocalScale;
    Vector3 startLocalRotation;
    Color[] startColor;
    float startTime;

    /// <summary>
    /// Captures local and world position, local scale and local Euler rotation; the CurrentScale,
    /// CurrentRotation and CurrentPosition options and the world-space move path read these
    /// snapshots, not the live transform.
    /// </summary>
    public void InitStartValues()
    {
        IsPlaying = false;
        startLocalPosition = transform.localPosition;
        startPosition = transform.position;
        startLocalScale = transform.localScale;
        startLocalRotation = transform.localRotation.eulerAngles;
        startValuesInitialized = true;
    }
    #endregion

    #region Playback Control

    public void Play()
    {
        Play(0);
    }

    public void Play(float startTime)
    {
        // Starts only when the object itself is active, since coroutines need an active object;
        // otherwise the call does nothing.
        if (gameObject.activeSelf)
        {
            // Stopping first keeps a single player coroutine running; AnimationStopped is not
            // raised here, unlike in Stop.
            StopAllCoroutines();
            IsPlaying = true;

            InitAnimations();
            StartCoroutine(AnimationPlayer(startTime));
        }
    }

    public void PlayReverse()
    {
        PlayReverse(0);
    }

    /// <summary>
    /// isReversed is read only synchronously inside Play, while the containers are built and the
    /// player starts, so the flag can be cleared again straight away.
    /// </summary>
    public void PlayReverse(float startTime)
    {
        if (gameObject.activeSelf)
        {
            isReversed = true;
            Play(startTime);
            isReversed = false;
        }
    }

    public void Hide()
    {
        transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Rebuilds containers, honouring isReversed, and poses the object at time zero without
    /// starting or stopping playback.
    /// </summary>
    public void Rewind()
    {
        InitAnimations();
        SetAnimationTime(0f);
        CurrentTime = 0f;
    }

    public void RewindReversed()
    {
        isReversed = true;
        Rewind();
        isReversed = false;
    }

    /// <summary>
    /// Only this path raises AnimationStopped; AnimationFinished is not raised for a play that was
    /// stopped.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        IsPlaying = false;
        OnAnimationStopped();
    }

    public void SetLastFrame()
    {
        InitAnimations();
        SetAnimationTime(animationTime);
        CurrentTime = animationTime;
    }

    public void SetLastFrameReversed()
    {
        isReversed = true;
        SetLastFrame();
        isReversed = false;
    }

    /// <summary>
    /// Converts elapsed clock time into animation time each frame and handles wrap modes. Example
    /// with startTime 0 and speed 2: 0.1 s after start, CurrentTime is 0.2; with speed -1 and
    /// animationTime 0.5, it is 0.5 - 0.1 = 0.4.
    /// </summary>
    IEnumerator AnimationPlayer(float startTime)
    {
        // Speed and isReversed are copied now because isReversed is cleared right after Play
        // returns and Speed may change mid-play.
        var speed = Speed;
        var reversed = isReversed;
        var startTimeCurrent = GameTime;

        if (startDelay > 0f)
        {
            while (GameTime - startTimeCurrent < startDelay)
            {
                yield return null;
            }
            // Moves the reference point to the end of the delay, so elapsed time counts from zero
            // once the wait is over.
            startTimeCurrent += startDelay;
        }

        bool isOver = false;
        while (!isOver)
        {
            if (speed > 0)
            {
                CurrentTime = (startTime + GameTime - startTimeCurrent) * speed;
            }
            else if (speed < 0)
            {
                CurrentTime = animationTime + (startTime + GameTime - startTimeCurrent) * speed;
            }

            isOver = SetAnimationTime(CurrentTime);

            // Yielding before handling the end lets the final pose show for one frame before wrap
            // handling or finish events run.
            yield return null;

            if (isOver)
            {
                startTime = 0f;
                switch (wrapMode)
                {
                    // Loop restarts the clock and snaps back to time zero, rebuilding containers
                    // with the direction captured when play began.
                    case AnimationWrapMode.Loop:
                        startTimeCurrent = GameTime;
                        if (reversed)
                        {
                            RewindReversed();
                        }
                        else
                        {
                            Rewind();
                        }
                        isOver = false;
                        OnAnimationCycleFinished();
                        break;
                    // PingPong keeps the containers and flips speed, so the next cycle runs from
                    // animationTime back toward zero, and the one after that runs forward again.
                    case AnimationWrapMode.PingPong:
                        startTimeCurrent = GameTime;
                        speed *= -1;
                        isOver = false;
                        OnAnimationCycleFinished();
                        break;
                }
            }
        }

        // Reports unscaled clock time since the last cycle began, not the speed-scaled value used
        // during playback.
        CurrentTime = GameTime - startTimeCurrent;
        IsPlaying = false;

        OnAnimationFinished();
    }

    /// <summary>
    /// Moves every container to targetTime and returns true only when each container's MoveTo
    /// returned false; with no containers it returns true, so a play ends after one frame.
    /// </summary>
    public bool SetAnimationTime(float targetTime)
    {
        bool isOver = true;

        for (int i = 0; i < animations.Count; i++)
        {
            bool partialIsOver = animations[i].MoveTo(targetTime);
            isOver = isOver && !partialIsOver;
        }

        return isOver;
    }
    #endregion

    #region Type Initialization

    /// <summary>
    /// Rebuilds the containers in the order rotation, scale, move; types whose animationData entry
    /// is not in use add nothing.
    /// </summary>
    void InitAnimations()
    {
        if (animations.Count != 0)
        {
            animations.Clear();
        }

        AnimationContainersPMGUI.AnimationContainer rotation = InitRotation();
        if (rotation != null)
        {
            animations.Add(rotation);
        }

        AnimationContainersPMGUI.AnimationContainer scale = InitScaling();
        if (scale != null)
        {
            animations.Add(scale);
        }

        AnimationContainersPMGUI.AnimationContainer move = InitMovement();
        if (move != null)
        {
            animations.Add(InitMovement());
        }
    }

    AnimationContainersPMGUI.AnimationContainer InitMovement()
    {
        AnimationDataPMGUI moveData = GetDataOfType(AnimationDataPMGUI.AnimationType.Move);
        if (moveData != null)
        {
            Vector3 positionFrom;
            Vector3 positionTo;

            // A RelativeVector start is defined relative to the end, so the end is resolved first
            // against a zero base; otherwise the start is resolved first and the end may be
            // relative to it. Example: start LocalPosition (2,0,0) and end RelativeVector (1,0,0)
            // give an end of (3,0,0).
            if (moveData.positionFromType == AnimationDataPMGUI.PositionType.RelativeVector)
            {
                positionTo = InitPositionTo(moveData, Vector3.zero);
                positionFrom = InitPositionFrom(moveData, positionTo);
            }
            else
            {
                positionFrom = InitPositionFrom(moveData, Vector3.zero);
                positionTo = InitPositionTo(moveData, positionFrom);
            }

            if (isReversed)
            {
                return new AnimationContainersPMGUI.MoveAnimation(transform, positionTo, positionFrom, animationTime, moveData.ease);
            }
            else
            {
                return new AnimationContainersPMGUI.MoveAnimation(transform, positionFrom, positionTo, animationTime, moveData.ease);
            }
        }

        return null;
    }

    Vector3 InitPositionFrom(AnimationDataPMGUI movementData, Vector3 positionTo)
    {
        return DeterminePosition(movementData.positionFromType, movementData.positionFromEdge, boundsObject, movementData.compensateLocalPosition ? startPosition : startLocalPosition, movementData.positionFrom, positionTo, movementData.edgeMarginFrom, transform, movementData.compensateLocalPosition);
    }

    Vector3 InitPositionTo(AnimationDataPMGUI movementData, Vector3 positionFrom)
    {
        // When both ends are screen edges, the end edge is measured from the resolved start
        // position, lifted into world space first if compensating, instead of from the captured
        // start position.
        Vector3 positionToCurrSpace = movementData.compensateLocalPosition ? startPosition : startLocalPosition;
        if ((movementData.positionFromType == AnimationDataPMGUI.PositionType.ScreenEdgeInside || movementData.positionFromType == AnimationDataPMGUI.PositionType.ScreenEdgeOutside) && (movementData.positionToType == AnimationDataPMGUI.PositionType.ScreenEdgeInside || movementData.positionToType == AnimationDataPMGUI.PositionType.ScreenEdgeOutside))
        {
            positionToCurrSpace = movementData.compensateLocalPosition ? transform.parent.TransformPoint(positionFrom) : positionFrom;
        }
        return DeterminePosition(movementData.positionToType, movementData.positionToEdge, boundsObject, positionToCurrSpace, movementData.positionTo, positionFrom, movementData.edgeMarginTo, transform, movementData.compensateLocalPosition);
    }

    AnimationContainersPMGUI.AnimationContainer InitScaling()
    {
        AnimationDataPMGUI scaleData = GetDataOfType(AnimationDataPMGUI.AnimationType.Scale);
        if (scaleData != null)
        {
            Vector3 scaleFrom;
            Vector3 scaleTo;

            // Same ordering rule as movement: a relative start scale is a multiple of the resolved
            // end scale, which is itself resolved against one.
            if (scaleData.scaleFromType == AnimationDataPMGUI.ScaleType.RelativeScale)
            {
                scaleTo = DetermineScale(scaleData.scaleToType, scaleData.scaleTo, Vector3.one);
                scaleFrom = DetermineScale(scaleData.scaleFromType, scaleData.scaleFrom, scaleTo);
            }
            else
            {
                scaleFrom = DetermineScale(scaleData.scaleFromType, scaleData.scaleFrom, Vector3.one);
                scaleTo = DetermineScale(scaleData.scaleToType, scaleData.scaleTo, scaleFrom);
            }

            if (isReversed)
            {
                return new AnimationContainersPMGUI.ScaleAnimation(transform, scaleTo, scaleFrom, animationTime, scaleData.ease);
            }
            else
            {
                return new AnimationContainersPMGUI.ScaleAnimation(transform, scaleFrom, scaleTo, animationTime, scaleData.ease);
            }
        }

        return null;
    }

    AnimationContainersPMGUI.AnimationContainer InitRotation()
    {
        AnimationDataPMGUI rotationData = GetDataOfType(AnimationDataPMGUI.AnimationType.Rotate);
        if (rotationData != null)
        {
            var rotationFrom = DetermineRotation(rotationData.rotationFromType, rotationData.rotationFrom);
            var rotationTo = DetermineRotation(rotationData.rotationToType, rotationData.rotationTo);

            if (isReversed)
            {
                return new AnimationContainersPMGUI.RotationAnimation(transform, rotationTo, rotationFrom, animationTime, rotationData.ease);
            }
            else
            {
                return new AnimationContainersPMGUI.RotationAnimation(transform, rotationFrom, rotationTo, animationTime, rotationData.ease);
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves one scale end: the captured start scale, the given value, or the component-wise
    /// product with relativeBase, e.g. base (2,2,1) times (0.5,0.5,1) gives (1,1,1); other types
    /// give one.
    /// </summary>
    Vector3 DetermineScale(AnimationDataPMGUI.ScaleType scaleType, Vector3 scaleValue, Vector3 relativeBase)
    {
        Vector3 scale = Vector3.one;

        switch (scaleType)
        {
            case AnimationDataPMGUI.ScaleType.CurrentScale:
                scale = startLocalScale;
                break;
            case AnimationDataPMGUI.ScaleType.LocalScale:
                scale = scaleValue;
                break;
            case AnimationDataPMGUI.ScaleType.RelativeScale:
                scale = Vector3.Scale(relativeBase, scaleValue);
                break;
        }

        return scale;
    }

    /// <summary>
    /// Resolves one rotation end as Euler angles: the captured start rotation or the given value;
    /// other types give zero.
    /// </summary>
    Vector3 DetermineRotation(AnimationDataPMGUI.RotationType rotationType, Vector3 rotationValue)
    {
        Vector3 rotation = Vector3.zero;

        switch (rotationType)
        {
            case AnimationDataPMGUI.RotationType.CurrentRotation:
                rotation = startLocalRotation;
                break;
            case AnimationDataPMGUI.RotationType.LocalRotation:
                rotation = rotationValue;
                break;
        }

        return rotation;
    }

    /// <summary>
    /// Resolves one position end. The startPosition parameter hides the field of that name and is
    /// only passed to the screen-edge query; CurrentPosition reads the captured local start field
    /// instead.
    /// </summary>
    Vector3 DeterminePosition(AnimationDataPMGUI.PositionType positionType, ScreenEdgePosition screenEdge, BoundsObjectPMGUI boundsObject, Vector3 startPosition, Vector3 positionValue, Vector3 relativeBase, Vector2 screenEdgeMargin, Transform transform, bool compensateLocalPosition)
    {
        Vector3 position = Vector3.zero;

        switch (positionType)
        {
            case AnimationDataPMGUI.PositionType.CurrentPosition:
                position = startLocalPosition;
                break;
            case AnimationDataPMGUI.PositionType.LocalPosition:
                // With compensation and a parent, the stored value goes through
                // PlacementManagerPMGUI's TransformPoint into world space and then into the
                // parent's local space; otherwise it is used directly as a local position.
                if (compensateLocalPosition && transform.parent != null)
                {
                    position = PlacementManagerPMGUI.Instance.TransformPoint(positionValue);
                    position = transform.parent.InverseTransformPoint(position);
                }
                else
                {
                    position = positionValue;
                }
                break;
            case AnimationDataPMGUI.PositionType.ScreenEdgeInside:
                position = PlacementManagerPMGUI.Instance.GetScreenEdgePosition(screenEdge, transform, startPosition, boundsObject.Bounds, screenEdgeMargin, !compensateLocalPosition, true);
                // The screen-edge result is converted into the parent's local space only when
                // compensating and parented.
                if (compensateLocalPosition && transform.parent != null)
                {
                    position = transform.parent.InverseTransformPoint(position);
                }
                break;
            case AnimationDataPMGUI.PositionType.ScreenEdgeOutside:
                position = PlacementManagerPMGUI.Instance.GetScreenEdgePosition(screenEdge, transform, startPosition, boundsObject.Bounds, screenEdgeMargin, !compensateLocalPosition, false);
                if (compensateLocalPosition && transform.parent != null)
                {
                    position = transform.parent.InverseTransformPoint(position);
                }
                break;
            case AnimationDataPMGUI.PositionType.RelativeVector:
                position = relativeBase + positionValue;
                break;
        }

        return position;
    }
    #endregion

    public Vector3 GetScaleTo()
    {
        AnimationDataPMGUI scaleData = GetDataOfType(AnimationDataPMGUI.AnimationType.Scale);
        return scaleData.scaleTo;
    }

    /// <summary>
    /// Returns the entry stored at the enum's integer index when it is marked used, else null;
    /// animationData must hold an entry at every index looked up.
    /// </summary>
    public AnimationDataPMGUI GetDataOfType(AnimationDataPMGUI.AnimationType animationType)
    {
        if (IsTypeDefined(animationType))
        {
            return animationData[(int)animationType];
        }
        return null;
    }

    public bool IsTypeDefined(AnimationDataPMGUI.AnimationType animationType)
    {
        return animationData[(int)animationType].isUsed;
    }

    void OnAnimationFinished()
    {
        if (AnimationFinished != null)
        {
            AnimationFinished(this);
        }
    }

    void OnAnimationCycleFinished()
    {
        if (AnimationCycleFinished != null)
        {
            AnimationCycleFinished(this);
        }
    }

    void OnAnimationStopped()
    {
        if (AnimationStopped != null)
        {
            AnimationStopped(this);
        }

    }
}
