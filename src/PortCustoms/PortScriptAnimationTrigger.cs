/*
 * Polls a fixed box region for colliders on the TrafficCar and Vehicle layers while a game runs.
 * It opens every child PortScriptAnimations gate when something is found and closes them when the
 * region empties. Awake reads the box from a BoxCollider and then disables that collider, so the
 * region exists only as a query. GameStarted starts the polling coroutine. GameFinished,
 * GameRestart and LevelLoaded stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;

namespace PortCustoms
{
  public class PortScriptAnimationTrigger : MonoBehaviour
  {
    private PortScriptAnimations[] myAnimations;

    Vector3 boxCenter;
    Vector3 boxSize;
    Collider[] results;
    IEnumerator checkCarsCoroutine;

    int layerMask;

    int numberOfCollidersInTrigger;
    bool triggered;

    void Awake()
    {
      if (myAnimations == null)
      {
        myAnimations = GetComponentsInChildren<PortScriptAnimations>();
      }

      if (myAnimations == null)
      {
        Destroy(this);
      }

      // A one-slot buffer caps the overlap count at 1. The count is therefore 0 or 1, and
      // TriggerRightAnimation tests exactly those values.
      results = new Collider[1];

      var boxColl = GetComponent<BoxCollider>();
      // The center is converted to world space once, so the region stays where the object was at
      // Awake.
      boxCenter = transform.TransformPoint(boxColl.center);
      boxSize = boxColl.size;
      layerMask = LayerMask.GetMask("TrafficCar", "Vehicle");
      boxColl.enabled = false;
    }

    void Start()
    {
      if (GameManager.Instance != null)
      {
        GameManager.Instance.GameRestart += GameManager_Instance_HandleGameRestart;
        GameManager.Instance.LevelLoaded += GameManager_Instance_HandleGameRestart;
        GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;
        GameManager.Instance.GameFinished += GameManager_Instance_GameFinished;
        GameManager.Instance.GameStateChanged += GameManager_Instance_GameStateChanged;
      }
      // Slower devices poll every 1.5 seconds instead of every 1.
      if (Performance.DevicePerformance.Instance != null && Performance.DevicePerformance.Instance.ClassSlowerEqual(Performance.DevicePerformanceClass.Medium_Slow))
      {
        waitFor = 1.5f;
      }
    }

    void GameManager_Instance_GameStateChanged(GameState state)
    {
      // Clears the count and the latch without closing any gates.
      if(state == GameState.CheckingContinue)
      {
        numberOfCollidersInTrigger = 0;
        triggered = false;
      }
    }

    /// <summary>
    /// Clears the state and then stops polling. LevelLoaded is routed here too.
    /// </summary>
    void GameManager_Instance_HandleGameRestart()
    {
      numberOfCollidersInTrigger = 0;
      triggered = false;

      GameManager_Instance_GameFinished();
    }

    void GameManager_Instance_GameFinished()
    {
      if (checkCarsCoroutine != null)
      {
        StopCoroutine(checkCarsCoroutine);
        checkCarsCoroutine = null;
      }
    }

    /// <summary>
    /// The null check stops a repeated GameStarted from starting a second polling loop.
    /// </summary>
    void GameManager_Instance_GameStarted()
    {
      if (checkCarsCoroutine == null)
      {
        checkCarsCoroutine = CheckIfCarsInTrigger();
        StartCoroutine(checkCarsCoroutine);
      }
    }

    /// <summary>
    /// triggered is a latch. Gates open once when a car is first found and close once when the
    /// region empties, so repeated polls with the same count do nothing.
    /// </summary>
    void TriggerRightAnimation()
    {
      if (!triggered)
      {
        if (numberOfCollidersInTrigger == 1)
        {
          for (int i = 0; i < myAnimations.Length; i++)
          {
            myAnimations[i].TriggerStartGateAnimation();
          }
          triggered = true;
        }
      }
      else
      {
        if (numberOfCollidersInTrigger == 0)
        {
          for (int i = 0; i < myAnimations.Length; i++)
          {
            myAnimations[i].TriggerCloseGateAnimation();
          }
          triggered = false;
        }
      }
    }

    float waitFor = 1f;
    IEnumerator CheckIfCarsInTrigger()
    {
      while (true)
      {
        // The overlap query takes half-extents, so the region is the collider's own box.
        numberOfCollidersInTrigger = Physics.OverlapBoxNonAlloc(boxCenter, boxSize / 2, results, transform.rotation, layerMask);
        TriggerRightAnimation();
        yield return new WaitForSeconds(waitFor);
      }
    }

    void OnDestroy()
    {
      if (GameManager.Instance != null)
      {
        GameManager.Instance.GameRestart -= GameManager_Instance_HandleGameRestart;
        GameManager.Instance.LevelLoaded -= GameManager_Instance_HandleGameRestart;
        GameManager.Instance.GameStarted -= GameManager_Instance_GameStarted;
        GameManager.Instance.GameFinished -= GameManager_Instance_GameFinished;
        GameManager.Instance.GameStateChanged -= GameManager_Instance_GameStateChanged;
      }
    }

    /// <summary>
    /// A running poll overwrites this count before its next TriggerRightAnimation call.
    /// </summary>
    public void SetValues(int countOfColliders)
    {
      numberOfCollidersInTrigger = countOfColliders;
    }
  } // PortScriptAnimationTrigger
} // PortCustoms
