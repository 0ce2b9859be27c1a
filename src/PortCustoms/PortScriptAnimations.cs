/*
 * Moves or rotates its transform along one local axis by lerping currentValue between
 * startingValue and desiredValue in a coroutine, then writing it onto the Awake pose. The start
 * move goes from start to desired and the close move goes back. The optional random mode waits a
 * random time after game start and after each move, then moves by a random amount from where it
 * is. Restart restores the Awake pose. SetValues applies saved state and stops coroutines, and
 * PlayAnimationAfterRewind resumes. AnimationStarted and AnimationEnded fire around each move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

namespace PortCustoms
{
  public class PortScriptAnimations : MonoBehaviour
  {
    private Transform myTransform;
    /// <summary>
    /// Local position and Euler angles captured in Awake. Every move overwrites one axis of these,
    /// and restart restores them.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 originalRotation;

    public PortAnimationTransformType transformType;
    public PortAnimationAxis axisToMoveIn = PortAnimationAxis.Z;

    public bool invertDirection;
    public float distanceToCover;

    [Range(0.01f, 1f)]
    public float animationSpeed = 0.2f;

    [Header("Random move settings")]
    public bool isRandomMoving;
    public float minDistanceToCover;
    public float minTimeBetweenAnimations;
    public float maxTimeBetweenAnimations;

    //this is for serialization
    [HideInInspector]
    public float startingValue;

    //this is for serialization
    [HideInInspector]
    public float currentValue;

    //this is for serialization
    [HideInInspector]
    public float desiredValue;

    //this is for serialization
    [HideInInspector]
    public bool isAnimating;

    //this is for serialization
    [HideInInspector]
    public bool isPlayingCloseAnimation;

    //this is for serialization
    [HideInInspector]
    public bool externalControl;

    IEnumerator animationCoroutine;
    IEnumerator randomCoroutine;

    public event System.Action AnimationStarted;
    public event System.Action AnimationEnded;

    #region Animation_actions

    void OnAnimationStarted()
    {
      if (AnimationStarted != null)
      {
        AnimationStarted();
      }
    }

    void OnAnimationEnded()
    {
      if (AnimationEnded != null)
      {
        AnimationEnded();
      }
    }
    #endregion // Animation_actions

    void Awake()
    {
      myTransform = this.transform;
      originalPosition = myTransform.localPosition;
      originalRotation = myTransform.localEulerAngles;

      CalculateDesiredValues();
    }

    void Start()
    {
      if (GameManager.Instance != null)
      {
        GameManager.Instance.GameRestart += HandleGameRestart;
        GameManager.Instance.GameStarted += HandleGameStarted;
      }
    }

    void OnDestroy()
    {
      TriggerStopWaitForRandTime();
      TriggerStopGateAnimation();
      if (GameManager.Instance != null)
      {
        GameManager.Instance.GameRestart -= HandleGameRestart;
        GameManager.Instance.GameStarted -= HandleGameStarted;
      }
    }

    void HandleGameRestart()
    {
      myTransform.localPosition = originalPosition;
      myTransform.localEulerAngles = originalRotation;
      if (invertDirection)
      {
        // Undoes the flip from the last CalculateDesiredValues, so after each restart the sign is
        // the same as after Awake.
        distanceToCover *= -1f;
      }
      // Coroutines stop before the values are recalculated, so nothing writes the axis after the
      // reset.
      TriggerStopGateAnimation();
      TriggerStopWaitForRandTime();
      isAnimating = false;
      isPlayingCloseAnimation = false;

      CalculateDesiredValues();
    }

    /// <summary>
    /// Starts the random loop. MoveGate schedules each following random step.
    /// </summary>
    void HandleGameStarted()
    {
      if (isRandomMoving)
      {
        randomCoroutine = RandomTimeAnimator();
        StartCoroutine(randomCoroutine);
      }
    }

    /// <summary>
    /// Takes the chosen axis's Awake value as startingValue and sets desiredValue to that plus
    /// distanceToCover. With invertDirection, each call flips the sign of the field itself.
    /// Example: z is 5 and distance is 2; inverted, the distance becomes -2 and desired becomes 3.
    /// </summary>
    void CalculateDesiredValues()
    {
      switch (axisToMoveIn)
      {
        case PortAnimationAxis.X:
          switch (transformType)
          {
            case PortAnimationTransformType.Rotation:
              startingValue = originalRotation.x;
              break;
            case PortAnimationTransformType.Position:
              startingValue = originalPosition.x;
              break;
          }
          break;
        case PortAnimationAxis.Y:
          switch (transformType)
          {
            case PortAnimationTransformType.Rotation:
              startingValue = originalRotation.y;
              break;
            case PortAnimationTransformType.Position:
              startingValue = originalPosition.y;
              break;
          }
          break;
        case PortAnimationAxis.Z:
          switch (transformType)
          {
            case PortAnimationTransformType.Rotation:
              startingValue = originalRotation.z;
              break;
            case PortAnimationTransformType.Position:
              startingValue = originalPosition.z;
              break;
          }
          break;
      }

      if (invertDirection)
      {
        distanceToCover *= -1f;
      }
      currentValue = startingValue;
      desiredValue = currentValue + distanceToCover;
    }

    void SetProperValueOnAxis()
    {
      switch (transformType)
      {
        case PortAnimationTransformType.Position:
          SetPosition();
          break;
        case PortAnimationTransformType.Rotation:
          SetRotation();
          break;
      }
    }

    void SetPosition()
    {
      // Starting from the Awake position keeps the other two axes fixed.
      Vector3 pos = originalPosition;
      switch (axisToMoveIn)
      {
        case PortAnimationAxis.X:
          pos.x = currentValue;
          break;
        case PortAnimationAxis.Y:
          pos.y = currentValue;
          break;
        case PortAnimationAxis.Z:
          pos.z = currentValue;
          break;
      }

      myTransform.localPosition = pos;
    }

    void SetRotation()
    {
      Vector3 rot = originalRotation;
      switch (axisToMoveIn)
      {
        case PortAnimationAxis.X:
          rot.x = currentValue;
          break;
        case PortAnimationAxis.Y:
          rot.y = currentValue;
          break;
        case PortAnimationAxis.Z:
          rot.z = currentValue;
          break;
      }

      // currentValue is in degrees. The other two angles keep their Awake values.
      myTransform.localRotation = Quaternion.Euler(rot);
    }

    /// <summary>
    /// Under externalControl the owner restarts moves itself. Otherwise an interrupted move
    /// restarts in its saved direction and continues from currentValue, because MoveGate resumes
    /// from the share already covered. An idle random mover restarts its wait.
    /// </summary>
    public void PlayAnimationAfterRewind()
    {
      if (externalControl)
      {
        return;
      }

      if (isAnimating)
      {
        if (isPlayingCloseAnimation)
        {
          TriggerCloseGateAnimation();
        }
        else
        {
          TriggerStartGateAnimation();
        }
      }
      else
      {
        if (isRandomMoving)
        {
          randomCoroutine = RandomTimeAnimator();
          StartCoroutine(randomCoroutine);
        }
      }
    }

    public void SetValues(float savedStartValue, float savedCurrentValue, float savedDesiredValue,
        bool animating, bool playingClose, float interpolationProgress)
    {
      startingValue = savedStartValue;
      // Blends from savedCurrentValue toward the value already held, by interpolationProgress.
      currentValue = Mathf.Lerp(savedCurrentValue, currentValue, interpolationProgress);
      desiredValue = savedDesiredValue;
      isAnimating = animating;
      isPlayingCloseAnimation = playingClose;
      SetValues();
    }

    public void SetValues(float savedStartValue, float savedCurrentValue, float savedDesiredValue,
        float nextStartValue, float nextCurrentValue, float nextDesiredValue, bool animating,
        bool playingClose, float interpolationProgress)
    {
      startingValue = savedStartValue;
      // Blends currentValue between the saved and the next snapshot by interpolationProgress.
      // Start and desired come from the saved snapshot.
      currentValue = Mathf.Lerp(savedCurrentValue, nextCurrentValue, interpolationProgress);
      desiredValue = savedDesiredValue;
      isAnimating = animating;
      isPlayingCloseAnimation = playingClose;
      SetValues();
    }

    /// <summary>
    /// Stops any wait or move before writing currentValue to the transform, so no running coroutine
    /// overwrites the restored pose.
    /// </summary>
    void SetValues()
    {
      TriggerStopWaitForRandTime();
      TriggerStopGateAnimation();

      SetProperValueOnAxis();
    }

    IEnumerator RandomTimeAnimator()
    {
      // Both float ranges include their ends. Range(0, 2) returns 0 or 1, so direction is +1 or -1
      // with equal odds.
      float timeToWait = UnityEngine.Random.Range(minTimeBetweenAnimations, maxTimeBetweenAnimations);
      float rangeToMove = UnityEngine.Random.Range(minDistanceToCover, distanceToCover);
      int direction = UnityEngine.Random.Range(0, 2) >= 1 ? 1 : -1;

      yield return new WaitForSeconds(timeToWait);

      // A move started by another call during the wait cancels this random step.
      if (isAnimating)
      {
        randomCoroutine = null;
        yield break;
      }

      startingValue = currentValue;
      desiredValue = currentValue + (rangeToMove * direction);
      // Rotation targets beyond ±180 degrees go the other way. Example: at 170 with range 20 and
      // direction +1, 190 is out of range, so the target becomes 150.
      if (transformType == PortAnimationTransformType.Rotation && (desiredValue > 180 || desiredValue < -180))
      {
        desiredValue = currentValue - (rangeToMove * direction);
      }
      TriggerStartGateAnimation();
    }

    IEnumerator MoveGate(float beginValue, float valueToMoveTo)
    {
      // Progress starts at the share already covered, so a reversed or resumed move continues from
      // currentValue. Example: moving from 0 to 10 while at 4 starts at 0.4. If begin equals end,
      // the division gives NaN or infinity, the loop is skipped and the move ends at once.
      float progress = Mathf.Abs(currentValue - beginValue) / Mathf.Abs(valueToMoveTo - beginValue);
      isAnimating = true;
      OnAnimationStarted();

      while (progress < 1f)
      {
        yield return new WaitForEndOfFrame();
        // With animationSpeed 0.2, a full move takes about 5 seconds. Past 0.99 progress snaps to
        // 1, so the last write is the exact target.
        progress += Time.deltaTime * animationSpeed;
        if (0.99 < progress)
        {
          progress = 1;
        }
        currentValue = Mathf.Lerp(beginValue, valueToMoveTo, progress);
        SetProperValueOnAxis();
      }

      // The next random wait is scheduled before AnimationEnded fires. Listeners run while
      // isAnimating and isPlayingCloseAnimation still hold this move's values.
      if (isRandomMoving)
      {
        randomCoroutine = RandomTimeAnimator();
        StartCoroutine(randomCoroutine);
      }
      OnAnimationEnded();
      animationCoroutine = null;
      isAnimating = false;
      isPlayingCloseAnimation = false;
    }

    /// <summary>
    /// Any running move stops first, so only one MoveGate runs at a time. The start move always
    /// targets desiredValue.
    /// </summary>
    public void TriggerStartGateAnimation()
    {
      TriggerStopGateAnimation();
      animationCoroutine = MoveGate(startingValue, desiredValue);
      StartCoroutine(animationCoroutine);
    }

    public void TriggerCloseGateAnimation()
    {
      TriggerStopGateAnimation();
      // Marked so that a rewind resumes in the closing direction.
      isPlayingCloseAnimation = true;
      animationCoroutine = MoveGate(desiredValue, startingValue);
      StartCoroutine(animationCoroutine);
    }

    void TriggerStopGateAnimation()
    {
      // Stopping leaves currentValue and the transform wherever the move reached. isAnimating is
      // not cleared here.
      if (animationCoroutine != null)
        StopCoroutine(animationCoroutine);
      animationCoroutine = null;
    }

    void TriggerStopWaitForRandTime()
    {
      if (randomCoroutine != null)
        StopCoroutine(randomCoroutine);
      randomCoroutine = null;
    }
  } // PortScriptAnimations
} // PortCustoms
