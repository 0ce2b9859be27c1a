/*
 * Shows or hides its object depending on whether the ad SDK reports video ads as available. The
 * object is active when that flag equals stateWithVideoAdSupport and inactive otherwise. The check
 * runs once application initialization completes, either directly in Awake or through
 * InitializedEvent, and again on each enable.
 */
using ParkingGame;
using UnityEngine;

public class ShowElementWithVideoAdAvailable : MonoBehaviour
{
    public bool stateWithVideoAdSupport;

    private void Awake()
    {
        if (ApplicationInitialization.IsInitialized)
        {
            Init();
        }
        else
        {
            ApplicationInitialization.InitializedEvent += Init;
        }
    }

    private void OnEnable()
    {
        if (ApplicationInitialization.IsInitialized)
        {
            SetState();
        }
    }

    private void OnDestroy()
    {
        ApplicationInitialization.InitializedEvent -= Init;
    }

    private void Init()
    {
        // Unsubscribes itself so the handler runs only once.
        ApplicationInitialization.InitializedEvent -= Init;
        SetState();
    }

    private void SetState()
    {
        SetState(ASCSDKInterface.Instance.GetVideoFlag());
    }

    private void SetState(bool videoAdsAvailable)
    {
        if (videoAdsAvailable)
        {
            gameObject.SetActive(stateWithVideoAdSupport);
        }
        else
        {
            gameObject.SetActive(!stateWithVideoAdSupport);
        }
    }
}
