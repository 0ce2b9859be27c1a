/*
 * Ties a GameObject's visibility to application initialization. Awake subscribes SetState to
 * Refresh and runs Init once, either now or on InitializedEvent; OnEnable calls SetState again
 * after initialization. SetState(bool) keeps the object active exactly when wallEnabled equals
 * stateWithOfferWall.
 */
using UnityEngine;

public class ShowElementWithOfferWall : MonoBehaviour
{
    public bool stateWithOfferWall = true;

    private void Awake()
    {
        ApplicationInitialization.Refresh += SetState;
        if (ApplicationInitialization.IsInitialized)
            Init();
        else
            ApplicationInitialization.InitializedEvent += Init;
    }    

    private void OnEnable()
    {
        if (ApplicationInitialization.IsInitialized)
            SetState();
    }

    private void OnDestroy()
    {
        ApplicationInitialization.InitializedEvent -= Init;
        ApplicationInitialization.Refresh -= SetState;
    }

    private void Init()
    {
        // Init removes itself, so it runs only once.
        ApplicationInitialization.InitializedEvent -= Init;
        SetState();            
    }

    private void SetState()
    {
    }
    private void SetState(bool wallEnabled)
    {
        if (wallEnabled)
            gameObject.SetActive(stateWithOfferWall);
        else
            gameObject.SetActive(!stateWithOfferWall);
    }
}
