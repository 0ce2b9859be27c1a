/*
 * Runs a forklift cycle on a vehicle by chaining a crate fade with a PortScriptAnimations move
 * through their AnimationEnded events. When not lifted, StartForklift fades the crate in, and the
 * forklift then plays its start move. When lifted, the forklift plays its close move, and the
 * crate then fades out. Wheels stay blocked and LiftCameraController stays active until
 * OnAnimationEnded, which flips isLifted. Child renderers are hidden while the Cabin camera is
 * active.
 */
using System;
using UnityEngine;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;

namespace PortCustoms
{
  public class ForkliftController : MonoBehaviour
  {
    public PortScriptAnimations forkliftAnimation;
    public CrateAnimation crateAnimation;
    public CarController carController;
    Drivetrain carDrivetrain;

    public bool isLifted;
    public bool isAnimating;
    bool hidden;
    MeshRenderer[] meshRendererList;

    public event System.Action AnimationStarted;
    public event System.Action AnimationEnded;

    void OnAnimationStarted()
    {
      LiftCameraController.IsActive = true;

      if (AnimationStarted != null)
      {
        AnimationStarted();
      }
    }

    /// <summary>
    /// Ends the whole cycle. isLifted flips only here, so both handlers below still read the state
    /// from before the cycle when they pick the next step.
    /// </summary>
    void OnAnimationEnded()
    {
      isAnimating = false;
      LiftCameraController.IsActive = false;

      carDrivetrain.blockWheels = false;
      isLifted = !isLifted;

      if (AnimationEnded != null)
      {
        AnimationEnded();
      }
    }

    /// <summary>
    /// When not lifted, the crate fade-in just ended and the forklift's start move follows. When
    /// lifted, the fade-out just ended and the cycle closes.
    /// </summary>
    void HandleCrateAnimationEnded()
    {
      if (!isLifted)
      {
        forkliftAnimation.TriggerStartGateAnimation();
      }
      else
      {
        OnAnimationEnded();
      }
    }

    /// <summary>
    /// When lifted, the close move just ended and the crate fades out next. When not lifted, the
    /// start move just ended and the cycle closes.
    /// </summary>
    void HandleForkliftAnimationEnded()
    {
      if (isLifted)
      {
        crateAnimation.TriggerFadeOutAnimation();
      }
      else
      {
        OnAnimationEnded();
      }
    }

    /// <summary>
    /// A Cabin event while not hidden disables every child renderer, because hidden is still false
    /// at that point, and then sets hidden. Leaving Cabin while hidden turns them all back on.
    /// </summary>
    private void CameraSettingsManager_Instance_CameraPositionChanged(RelativeCameraPosition pos, CameraType type)
    {
      if (type == CameraType.Cabin)
      {
        foreach (var item in meshRendererList)
        {
          item.enabled = hidden;
        }
        hidden = true;
      }
      else
      {
        if (hidden)
        {
          foreach (var item in meshRendererList)
          {
            item.enabled = hidden;
          }
          hidden = false;
        }
      }
    }

    #region GameManager_handlers

    void HandleGameRestart()
    {
    }

    void HandleLevelLoaded()
    {
      CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Back);
    }

    #endregion // GameManager_handlers

    void Start()
    {
      if (forkliftAnimation == null)
      {
        forkliftAnimation = GetComponent<PortScriptAnimations>();
      }

      if (crateAnimation == null)
      {
        crateAnimation = GetComponent<CrateAnimation>();
      }

      if (forkliftAnimation == null || crateAnimation == null)
      {
        Debug.LogError("Forklift controller attached to object without required animations!");
        enabled = false;
        return;
      }

      carDrivetrain = transform.GetComponentInParent<Drivetrain>();
      carController = GetComponentInParent<CarController>();

      // With externalControl set, PortScriptAnimations.PlayAnimationAfterRewind returns at once,
      // so only this controller starts forklift moves.
      forkliftAnimation.externalControl = true;
      crateAnimation.AnimationEnded += HandleCrateAnimationEnded;
      forkliftAnimation.AnimationEnded += HandleForkliftAnimationEnded;

      if (GameManager.Instance != null)
      {
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
      }

      if (CameraSettingsManager.Instance != null)
      {
        // The renderer list is filled only when a camera manager exists, which is also the only
        // case in which the camera handler is subscribed.
        GetChildrenComponents();
        CameraSettingsManager.Instance.CameraPositionChanged += CameraSettingsManager_Instance_CameraPositionChanged;
      }
    }

    void GetChildrenComponents()
    {
      meshRendererList = transform.GetComponentsInChildren<MeshRenderer>();
    }

    void OnDestroy()
    {
      if (forkliftAnimation != null)
      {
        forkliftAnimation.AnimationEnded -= HandleForkliftAnimationEnded;
      }

      if (crateAnimation != null)
      {
        crateAnimation.AnimationEnded -= HandleCrateAnimationEnded;
      }

      if (GameManager.Instance != null)
      {
        GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
      }

      if (CameraSettingsManager.Instance != null)
      {
        CameraSettingsManager.Instance.CameraPositionChanged -= CameraSettingsManager_Instance_CameraPositionChanged;
      }
    }

    /// <summary>
    /// Needs a Drivetrain in a parent, because blockWheels is set with no null check. The wheels
    /// stay blocked until OnAnimationEnded.
    /// </summary>
    public void StartForklift()
    {
      isAnimating = true;
      carDrivetrain.blockWheels = true;
      OnAnimationStarted();

      if (!isLifted)
      {
        crateAnimation.TriggerFadeInAnimation();
      }
      else
      {
        forkliftAnimation.TriggerCloseGateAnimation();
      }
    }

    /// <summary>
    /// Restores saved flags only. No animation is started or stopped.
    /// </summary>
    public void SetValues(bool lifted, bool animating)
    {
      isLifted = lifted;
      isAnimating = animating;
    }
  } // ForkliftController
} // PortCustoms
