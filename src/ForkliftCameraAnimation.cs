/*
 * Rotates the camera sideways by up to 120 at a rate of 90 per second of fixed time, using a host
 * MonoBehaviour to run the coroutine. Animate subscribes to the camera singletons' events and
 * starts only if both exist, the camera is not in free mode and it sits at the Back position;
 * otherwise it unsubscribes again. Any camera move, a switch to the cabin camera or a position
 * other than Back stops the rotation. EndAnimation stops it and re-applies Back.
 */
using ParkingGame.Cameras;
using System.Collections;
using UnityEngine;

public class ForkliftCameraAnimation {

    /// <summary>
    /// Private so every instance is given a host MonoBehaviour.
    /// </summary>
    private ForkliftCameraAnimation() { }

    public ForkliftCameraAnimation(MonoBehaviour myMonoBehaviour, ForkliftCameraAnimationType myType)
    {
        this.myMonoBehaviour = myMonoBehaviour;

        if(myType == ForkliftCameraAnimationType.Right)
            dir = -1;
    }


    private MonoBehaviour myMonoBehaviour;    
    private IEnumerator rotationCoroutine;
    private bool registered = false;

    private CameraSettingsManager cameraSettingsInstance;
    private CameraFreeMove cameraFreeMoveInstance;

    private float maxValue = 120;
    private float rotSpeed = 90;
    /// <summary>
    /// Multiplied into each step: 1 turns one way and -1, used for the Right type, turns the other.
    /// </summary>
    private int dir = 1;

    private IEnumerator RotationCoroutine()
    {
        float curRot = 0;

        while(curRot < maxValue)
        {
            // Advances by a fixed-step amount per physics tick; for example, with 0.02 s steps
            // each tick adds 1.8, so 67 ticks pass 120.
            float increase = rotSpeed * Time.fixedDeltaTime;
            curRot += increase;
            cameraFreeMoveInstance.AngleCameraDirectly(increase * dir, 0);
            yield return new WaitForFixedUpdate();
        }        
    }


    public void Animate()
    {
        // Stops any run already in progress so two coroutines never rotate the camera at once.
        if(registered)
            StopAnimating();

        RegisterToProperEvents();
        rotationCoroutine = RotationCoroutine();

        // registered is false when either singleton was missing, so this check also keeps null
        // instances from being used.
        if(registered && !cameraSettingsInstance.IsInFreeMode() && cameraSettingsInstance.CurrentCameraPosition == RelativeCameraPosition.Back)
        {
            myMonoBehaviour.StartCoroutine(rotationCoroutine);
        }
        else
        {
            Debug.LogWarning("Can't animate camera, is in freemode or is in wrong position");
            UnregisterFromEvents();
        }

    }

    public void EndAnimation()
    {
        if(registered)
        {
            myMonoBehaviour.StopCoroutine(rotationCoroutine);

            // Sets the Back position again once the rotation is stopped.
            if(cameraSettingsInstance.CurrentCameraPosition == RelativeCameraPosition.Back)
                cameraSettingsInstance.SetCameraPosition(RelativeCameraPosition.Back);

            UnregisterFromEvents();
        }        
    }

    public void ResetState(MonoBehaviour newMonoBehaviour)
    {
        if(registered)
            StopAnimating();

        // Clears the cached singletons so the next Animate fetches current instances, and swaps
        // the host that runs coroutines.
        cameraSettingsInstance = null;
        cameraFreeMoveInstance = null;
        myMonoBehaviour = newMonoBehaviour;
    }

   

    private void RegisterToProperEvents()
    {
        cameraSettingsInstance = CameraSettingsManager.Instance;
        cameraFreeMoveInstance = CameraFreeMove.Instance;

        if(cameraSettingsInstance != null && cameraFreeMoveInstance != null)
        {
            cameraFreeMoveInstance.CameraMoved += StopAnimating;
            cameraSettingsInstance.CameraPositionChanged += CameraSettingsInstance_CameraPositionChanged;
            cameraSettingsInstance.ExternalCameraPositionSet += CameraSettingsInstance_ExternalCameraPositionSet;
            registered = true;
        }
        else
        {
            Debug.LogWarning("Can't register the animation. Instance of CameraSettingsManager or CameraFreeMove is null");
        }
    }

    public void UnregisterFromEvents()
    {
        // Dropping the enumerator means a later Animate always builds a fresh one that starts from
        // zero rotation.
        rotationCoroutine = null;

        if(cameraFreeMoveInstance != null)
            cameraFreeMoveInstance.CameraMoved -= StopAnimating;

        if(cameraSettingsInstance != null)
        {
            cameraSettingsInstance.CameraPositionChanged -= CameraSettingsInstance_CameraPositionChanged;
            cameraSettingsInstance.ExternalCameraPositionSet -= CameraSettingsInstance_ExternalCameraPositionSet;
        }

        registered = false;

    }


    private void StopAnimating()
    {
        myMonoBehaviour.StopCoroutine(rotationCoroutine);
        UnregisterFromEvents();
    }

    private void CameraSettingsInstance_CameraPositionChanged(RelativeCameraPosition position, CameraType cameraType)
    {
        if(cameraType == CameraType.Cabin)
            StopAnimating();

        if(position != RelativeCameraPosition.Back)
            StopAnimating();
    }

    private void CameraSettingsInstance_ExternalCameraPositionSet(RelativeCameraPosition position)
    {
        if(position != RelativeCameraPosition.Back)
            StopAnimating();
    }
}
