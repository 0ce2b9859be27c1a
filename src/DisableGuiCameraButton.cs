using UnityEngine;

[RequireComponent(typeof(ObserverCollider))]
public class DisableGuiCameraButton : MonoBehaviour {
	
	private ObserverCollider col;
	
	void OnDestroy() {
		
		if (col != null) {
			col.TouchUp -= Col_TouchUp;
		}

		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.MenuOpen -= MenuManager_Instance_MenuOpen;
		}
	}
	
	// Use this for initialization
	void Start() {
		// The offline check runs only when initialization has finished. Otherwise the button stays
		// visible.
		if (ApplicationInitialization.IsInitialized){
			if (Application.internetReachability == NetworkReachability.NotReachable){
				gameObject.SetActive(false);
			}
		}
		col = GetComponent<ObserverCollider>();
		col.TouchUp += Col_TouchUp;
		MenuManager.Instance.MenuOpen += MenuManager_Instance_MenuOpen;
	}

	void MenuManager_Instance_MenuOpen(MenuWindow obj) {
		// Opening the pause menu turns the drag camera back on after a touch has switched it off.
		if(obj.name == "PauseMenu")
			DragObserver.Instance.Cam.enabled = true;
	}

	void Col_TouchUp(ObserverTouch touch) {
		DragObserver.Instance.Cam.enabled = false;
	}
	
}
