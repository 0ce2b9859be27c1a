/*
 * Fades a crate in and out by lerping the alpha of its material color in a coroutine. The crate's
 * collider and renderer follow isVisible, and the renderer is left alone while the Cabin camera is
 * active. Start caches the components and hands the material and this component to the car
 * camera's ObjectTransparencyController. A fade-in makes the crate visible before it starts. A
 * fade-out hides it only when it ends, through fadingOut in OnAnimationEnded. Listeners such as
 * ForkliftController chain on AnimationEnded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;

namespace PortCustoms
{
  public class CrateAnimation : MonoBehaviour
  {
    [Range(0.1f, 1f)]
    public float animationSpeed = 0.2f;
    public Transform crate;

    MeshRenderer myCrateMeshRenderer;
    Material myCrateMaterial;
    Collider myCrateCollider;

    //this is for serialization
    [HideInInspector]
    public bool isVisible;

    //this is for serialization
    [HideInInspector]
    public bool isAnimating;

    //this is for serialization
    [HideInInspector]
    public Color currentValue;

    float desiredAlpha;
    float baseAlpha;

    bool fadingOut;

    IEnumerator animationCoroutine;

    public event System.Action AnimationStarted;
    public event System.Action AnimationEnded;

    ObjectTransparencyController transparencyController;

    #region Animation_actions

    void OnAnimationStarted()
    {
      isAnimating = true;
      if (AnimationStarted != null)
      {
        AnimationStarted();
      }
    }

    /// <summary>
    /// Only a finished fade-out hides the crate. isVisible turns false and the collider and
    /// renderer go off here, so the crate still collides and draws while it fades.
    /// </summary>
    void OnAnimationEnded()
    {
      isAnimating = false;

      if (fadingOut)
      {
        fadingOut = false;
        isVisible = false;
        EnableComponents();
      }

      if (AnimationEnded != null)
      {
        AnimationEnded();
      }
    }
    #endregion // Animation_actions

    /// <summary>
    /// Showing turns the renderer on only for a visible crate outside the Cabin camera. Hiding
    /// turns it off in every case, and leaves the collider and isVisible unchanged.
    /// </summary>
    public void DecideIfToShowUp(bool show)
    {
      if (show)
      {
        if (isVisible && CameraSettingsManager.Instance.CurrentCamType != CameraType.Cabin)
          myCrateMeshRenderer.enabled = true;
      }
      else
      {
        myCrateMeshRenderer.enabled = false;
      }
    }

    void Start()
    {
      if (crate == null)
      {
        Debug.LogError("No crate added to crate animation!");
        enabled = false;
        return;
      }

      myCrateCollider = crate.GetComponent<Collider>();
      myCrateMeshRenderer = crate.GetComponent<MeshRenderer>();
      // Reading .material gives this renderer its own material instance, so later color writes
      // affect only this crate.
      myCrateMaterial = myCrateMeshRenderer.material;

      if (myCrateMaterial == null)
      {
        Debug.LogError("Not proper material!");
        enabled = false;
        return;
      }

      // Alpha runs from 0 when hidden to 1 when shown, over white, so only transparency changes.
      desiredAlpha = 1f;
      baseAlpha = 0f;
      currentValue = Color.white;
      ResetState();
      transparencyController = CameraSettingsManager.Instance.CarCamera.GetComponent<ObjectTransparencyController>();
      if (transparencyController != null)
      {
        transparencyController.materialToIgnore = myCrateMaterial;
        transparencyController.crateToIgnore = this;
      }
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Snaps alpha to the end value that matches isVisible and applies it without animating.
    /// </summary>
    void ResetState()
    {
      if (isVisible)
      {
        currentValue.a = desiredAlpha;
      }
      else
      {
        currentValue.a = baseAlpha;
      }
      EnableComponents();
      myCrateMaterial.color = currentValue;
      fadingOut = false;
    }

    void EnableComponents()
    {
      myCrateCollider.enabled = isVisible;
      if (CameraSettingsManager.Instance.CurrentCamType != CameraType.Cabin)
        myCrateMeshRenderer.enabled = isVisible;
    }

    /// <summary>
    /// interpolationProgress is not used.
    /// </summary>
    public void SetValues(float currentAlpha, bool visible, bool animating, float interpolationProgress)
    {
      currentValue.a = currentAlpha;
      isVisible = visible;
      isAnimating = animating;

      EnableComponents();
      myCrateMaterial.color = currentValue;
      fadingOut = false;
    }

    public void TriggerAnimation()
    {
      if (isVisible)
      {
        TriggerFadeOutAnimation();
      }
      else
      {
        TriggerFadeInAnimation();
      }
    }

    void TriggerStopAnimation()
    {
      if (animationCoroutine != null)
      {
        StopCoroutine(animationCoroutine);
        animationCoroutine = null;
      }
    }

    public void TriggerFadeInAnimation()
    {
      TriggerStopAnimation();
      fadingOut = false;
      // isVisible is set and the components are enabled before the coroutine starts, so the crate
      // collides and draws from its first transparent frame.
      animationCoroutine = AnimateAlpha(baseAlpha, desiredAlpha);
      isVisible = true;
      EnableComponents();
      StartCoroutine(animationCoroutine);
    }

    public void TriggerFadeOutAnimation()
    {
      TriggerStopAnimation();
      fadingOut = true;
      // The crate stays visible and collidable during this fade. fadingOut makes OnAnimationEnded
      // hide it once alpha reaches 0.
      animationCoroutine = AnimateAlpha(desiredAlpha, baseAlpha);
      StartCoroutine(animationCoroutine);
    }

    IEnumerator AnimateAlpha(float beginValue, float valueToMoveTo)
    {
      // Progress starts at the share of the way already covered, so a reversed fade resumes from
      // the current alpha. Example: fading out from 1 to 0 while alpha is 0.4 gives |0.4 - 1| / |0
      // - 1| = 0.6.
      float progress = Mathf.Abs(currentValue.a - beginValue) / Mathf.Abs(valueToMoveTo - beginValue);
      isAnimating = true;
      OnAnimationStarted();

      while (progress < 1f)
      {
        yield return new WaitForEndOfFrame();
        // With animationSpeed 0.2, a full fade takes about 5 seconds. Progress past 0.99 snaps to
        // 1, so the last write lands on the target alpha.
        progress += Time.deltaTime * animationSpeed;
        if (0.99 < progress)
        {
          progress = 1;
        }
        currentValue.a = Mathf.Lerp(beginValue, valueToMoveTo, progress);
        myCrateMaterial.color = currentValue;
      }

      animationCoroutine = null;
      isAnimating = false;
      OnAnimationEnded();
    }
  } // CrateAnimation
} // PortCustoms
