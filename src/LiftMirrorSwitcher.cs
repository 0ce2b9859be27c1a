/*
 * Hides this object and the separate mirrors object while the lift camera is shown, but only if
 * the lift camera was triggered while the cabin camera was current, and shows both again when the
 * lift camera is disabled. Start subscribes to the level-loaded event, and each level load hooks
 * up the lift camera events, so the lift handlers run only after a level has loaded following
 * Start. savedState carries the hidden state from the trigger handler to the disable handler.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;

public class LiftMirrorSwitcher : MonoBehaviour
{

    private GameObject myGameObject;//also mirror

    public GameObject mirrors;//both mirrors

    /// <summary>
    /// True while the mirrors are hidden by this component; the disable handler uses it to decide
    /// whether to restore them.
    /// </summary>
    private bool savedState;



    // Use this for initialization
    void Start()
    {
        myGameObject = gameObject;



        // With no mirrors object assigned nothing is subscribed, so the lift handlers never run
        // and never touch the null reference.
        if (mirrors != null)
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded += new System.Action(GameManager_Instance_LevelLoaded);
            }
        }

    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= new System.Action(GameManager_Instance_LevelLoaded);
        }

        // Removing a handler that was never added leaves the event unchanged, so this is harmless
        // when no level load has occurred.
        if (LiftCameraController.Instance != null)
        {
            LiftCameraController.Instance.LiftCamTriggered -= new System.Action(LiftCameraController_Instance_LiftCamTriggered);
            LiftCameraController.Instance.LiftCameraDisabled -= new System.Action(LiftCameraController_Instance_LiftCameraDisabled);
        }

    }

    void GameManager_Instance_LevelLoaded()
    {
        if (LiftCameraController.Instance != null)
        {
            // Any earlier pair of handlers is removed before adding, so each handler is subscribed
            // once.
            LiftCameraController.Instance.LiftCamTriggered -= new System.Action(LiftCameraController_Instance_LiftCamTriggered);
            LiftCameraController.Instance.LiftCameraDisabled -= new System.Action(LiftCameraController_Instance_LiftCameraDisabled);
            LiftCameraController.Instance.LiftCamTriggered += new System.Action(LiftCameraController_Instance_LiftCamTriggered);
            LiftCameraController.Instance.LiftCameraDisabled += new System.Action(LiftCameraController_Instance_LiftCameraDisabled);
        }
    }

    void LiftCameraController_Instance_LiftCameraDisabled()
    {
        if (savedState)
        {
            myGameObject.SetActive(true);
            mirrors.SetActive(true);
            savedState = false;
        }//restore the mirrors
    }

    /// <summary>
    /// Once savedState is true, later triggers hide the mirrors even from another camera type,
    /// until a disable event clears it.
    /// </summary>
    void LiftCameraController_Instance_LiftCamTriggered()
    {
        if (CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin)
        {
            savedState = true;
        }

        if (savedState)
        {
            myGameObject.SetActive(false);
            mirrors.SetActive(false);
        }//turn off the mirrors
    }
}
