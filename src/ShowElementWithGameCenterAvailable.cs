/*
 * Activates or deactivates its own GameObject according to whether PluginManager reports a social
 * gaming sign-in. Signed in gives stateWithGameCenter, otherwise its opposite. The check waits for
 * ApplicationInitialization, subscribing to its event if needed, and runs again on each enable
 * after initialization.
 */
using UnityEngine;

public class ShowElementWithGameCenterAvailable : MonoBehaviour
{
    public bool stateWithGameCenter = true;

    void Awake()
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

    void OnEnable()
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
        ApplicationInitialization.InitializedEvent -= Init;

        SetState();
    }

    private void SetState()
    {
        SetState(PluginManager.IsSocialGamingSignedIn());
    }

    private void SetState(bool elementState)
    {
        if (elementState)
        {
            gameObject.SetActive(stateWithGameCenter);
        }
        else
        {
            gameObject.SetActive(!stateWithGameCenter);
        }
    }
}
