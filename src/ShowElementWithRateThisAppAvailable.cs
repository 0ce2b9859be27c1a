/*
 * Shows or hides its GameObject according to whether the rate-this-app prompt can be shown, with
 * stateWithRateThisApp choosing which outcome means visible. The check waits for application
 * initialization, then repeats on each enable.
 */
using UnityEngine;

public class ShowElementWithRateThisAppAvailable : MonoBehaviour {

    public bool stateWithRateThisApp = true;

    void Awake() {
        if(ApplicationInitialization.IsInitialized) {
            Init();
        } else {
            // The check is deferred until initialization finishes, and Init unsubscribes itself so
            // it runs only once.
            ApplicationInitialization.InitializedEvent += Init;
        }
    }

    void OnEnable() {
        if(ApplicationInitialization.IsInitialized) {
            SetState();
        }
    }
    void OnDestroy() {
        ApplicationInitialization.InitializedEvent -= Init;
    }

    void Init() {
        ApplicationInitialization.InitializedEvent -= Init;
        SetState();
    }

    void SetState() {
        SetState(PluginManager.CanShowRateThisApp());
    }

    void SetState (bool elementState) {
        if (elementState) {
            // With stateWithRateThisApp false the result inverts, so the element shows only when
            // rating is unavailable.
            gameObject.SetActive(stateWithRateThisApp);
        } else {
            gameObject.SetActive(!stateWithRateThisApp);
        }
    }

    private void HandleRateThisAppFailEvent() {
    }

    private void HandleRateThisAppSuccessEvent() {
    }
}
