/*
 * A touch on this button disables the drag camera, and opening the pause menu re-enables it.
 */
using UnityEngine;

[RequireComponent(typeof(ObserverCollider))]
public class DisableGuiCameraButton : MonoBehaviour {
	
	private ObserverCollider observerCollider;
	
	void OnDestroy() {
		
		if (observerCollider != null) {
			observerCollider.TouchUp -= Col_TouchUp;
		}

		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.MenuOpen -= MenuManager_Instance_MenuOpen;
		}
	}
	
	// Use this for initialization
	void Start() {
		// The network check runs only after initialization; SetActive(false) does not end Start,
		// so the subscriptions below are still made.
		if (ApplicationInitialization.IsInitialized){
			if (Application.internetReachability == NetworkReachability.NotReachable){
				gameObject.SetActive(false);
			}
		}
		observerCollider = GetComponent<ObserverCollider>();
		observerCollider.TouchUp += Col_TouchUp;
		MenuManager.Instance.MenuOpen += MenuManager_Instance_MenuOpen;
	}

	void MenuManager_Instance_MenuOpen(MenuWindow menuWindow) {
		// Matches the window by its object name.
		if(menuWindow.name == "PauseMenu")
			DragObserver.Instance.Cam.enabled = true;
	}

	void Col_TouchUp(ObserverTouch touch) {
		DragObserver.Instance.Cam.enabled = false;
	}
	
}
