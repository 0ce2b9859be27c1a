/*
 * Polls a box volume for vehicles while enabled and raises events as a car enters, stays stopped
 * inside long enough, or leaves. EnableTrigger starts the coroutine created in Awake, which at
 * every check interval runs a non-allocating overlap query and hands the hit count to
 * TriggerRightAnimation. The checkingIfCarStayed flag and timer decide which event fires; entering
 * shortens the interval to checkIntervalCarInCollider, and the stay or leave event restores the
 * idle interval. DisableTrigger stops polling and any pending delayed enable, and a visualizer
 * child, if present, mirrors the active state.
 */
using System;
using UnityEngine;
using System.Collections;

public class LiftAnimationTrigger : MonoBehaviour
{
    public float checkIntervalIdle = 1.0f;
    public float checkIntervalCarInCollider = 0.25f;

    public float timeInLiftBeforeAnimation = 1.0f;

    public BoxCollider myCollider;
    Transform myColliderTransform;

    [HideInInspector]
    public LiftAnimationTriggerVisualizer myVisualizer;
    float currentCheckInterval = 1.0f;
    float timer;

    bool isActive;

    public event Action CarInCollider;
    public event Action CarStayedInCollider;
    public event Action CarLeftCollider;

    Vector3 boxCenter;
    Vector3 boxSize;
    Collider[] results;
    int numberOfCollidersInTrigger;
    int layerMask;

    IEnumerator checkCarsCoroutine;
    IEnumerator waitBeforeEnabling;

    bool checkingIfCarStayed;

    void Awake ()
    {
        if (myCollider != null)
        {
            myColliderTransform = myCollider.transform;
            boxCenter = myColliderTransform.position;
            boxSize = myCollider.size;
        }
        myVisualizer = GetComponentInChildren<LiftAnimationTriggerVisualizer>();
        // One slot is enough because only whether any vehicle overlaps matters, not which one.
        results = new Collider[1];
        layerMask = LayerMask.GetMask(new string[] { "Vehicle" });
        checkCarsCoroutine = CheckCarCoroutine();
        // The collider supplies only position and size; detection comes from the overlap query in
        // CheckCarCoroutine.
        myCollider.enabled = false;
    }

    void Start ()
    {
        // Slower devices poll less often when idle: the default 1 s becomes 2 s.
        if(Performance.DevicePerformance.Instance != null && Performance.DevicePerformance.Instance.ClassSlowerEqual(Performance.DevicePerformanceClass.Medium_Slow))
        {
            checkIntervalIdle += 1.0f;
        }
        currentCheckInterval = checkIntervalIdle;
    }

    public void DisableTrigger()
    {
        isActive = false;
        timer = 0.0f;
        currentCheckInterval = checkIntervalIdle;
        StopCoroutine(checkCarsCoroutine);
        if(waitBeforeEnabling != null)
            StopCoroutine(waitBeforeEnabling);
        if (myVisualizer != null)
        {
            myVisualizer.SetActive(0.0f);
        }
    }

    public void EnableTrigger ()
    {
        isActive = true;
        StartCoroutine(checkCarsCoroutine);
        if (myVisualizer != null)
        {
            myVisualizer.SetActive(1.0f);
        }
    }

    public void EnableTriggerAfterWaiting()
    {
        waitBeforeEnabling = WaitBeforeEnablingTrigger();
        StartCoroutine(waitBeforeEnabling);
    }

    IEnumerator WaitBeforeEnablingTrigger()
    {
        // Fixed two-second delay before polling; DisableTrigger can cancel it while
        // waitBeforeEnabling is still set.
        yield return new WaitForSeconds(2f);
        EnableTrigger();
        waitBeforeEnabling = null;
    }

    IEnumerator CheckCarCoroutine ()
    {
        while (isActive)
        {
            boxCenter = myColliderTransform.position;
            // boxSize is the full collider size, so it is halved into the half extents OverlapBox
            // expects; position comes from the collider's transform and rotation from this
            // object's transform.
            numberOfCollidersInTrigger = Physics.OverlapBoxNonAlloc(boxCenter, boxSize / 2, results, transform.rotation, layerMask);
            TriggerRightAnimation();

            yield return new WaitForSeconds(currentCheckInterval);
        }
    }

    void TriggerRightAnimation ()
    {
        //* Check if car stops inside collider
        if (numberOfCollidersInTrigger > 0)
        {
            if (checkingIfCarStayed)
            {
                if (isStopped)
                {
                    // With the 0.25 s in-collider interval and a 1 s threshold, the stay event
                    // fires on the fourth consecutive stopped check after entry; any moving check
                    // resets the count.
                    timer += currentCheckInterval;
                    if (timer >= timeInLiftBeforeAnimation)
                    {
                        OnCarStayedInCollider();
                    }
                }
                else
                {
                    timer = 0.0f;
                }
            }
            else
            {
                // After a stay event the flag is cleared, so a car still inside is treated as
                // entering again on the next check.
                OnCarInCollider();
            }
        }
        else if (checkingIfCarStayed)
        {
            // Leaving raises an event only after an entry was seen.
            OnCarLeftCollider();
        }
    }

    void OnCarInCollider ()
    {
        checkingIfCarStayed = true;
        currentCheckInterval = checkIntervalCarInCollider;
        timer = 0.0f;
        if (CarInCollider != null)
        {
            CarInCollider();
        }
    }

    void OnCarStayedInCollider ()
    {
        checkingIfCarStayed = false;
        timer = 0.0f;
        currentCheckInterval = checkIntervalIdle;
        if (CarStayedInCollider != null)
        {
            CarStayedInCollider();
        }
    }

    void OnCarLeftCollider ()
    {
        checkingIfCarStayed = false;
        timer = 0.0f;
        currentCheckInterval = checkIntervalIdle;
        if (CarLeftCollider != null)
        {
            CarLeftCollider();
        }
    }

    bool isStopped
    {
        get
        {
            if (ParkingGame.Gameplay.GameManager.Instance != null)
            {
                // Uses the game manager's vehicle speed rather than the overlapped collider's;
                // with no game manager the car never counts as stopped.
                return ParkingGame.Gameplay.GameManager.Instance.Vehicle.Velocity < 0.22f;
            }
            else
            {
                return false;
            }
        }
        set { }
    }
}
