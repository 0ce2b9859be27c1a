/*
 * Keeps this object active only while the level's gameplay type equals gameplayTypeEnabled,
 * applying it in Awake and on each GameplayTypeChanged until destroyed.
 */
using UnityEngine;
using Settings;

public class ShowElementWithGameplayType : MonoBehaviour {

    public GameplayType gameplayTypeEnabled;

	// Use this for initialization
	void Awake(){
		// The subscription lasts while the object is inactive, so a later change can switch it
		// back on.
		GameSettings.Instance.levelSettings.GameplayTypeChanged+=HandleGameplayModeChanged;
		HandleGameplayModeChanged(GameSettings.Instance.levelSettings.GameplayType);
	}

	private void OnDestroy()
	{
		GameSettings.Instance.levelSettings.GameplayTypeChanged-=HandleGameplayModeChanged;
	}

	private void HandleGameplayModeChanged(GameplayType gameplayType){
		SetObjectActive(gameplayType);
	}

	private void SetObjectActive(GameplayType gameplayType)
	{
		// activeInHierarchy also reflects parents, so an object hidden only through a parent still
		// gets SetActive(true).
		if(gameplayType == gameplayTypeEnabled)
		{
			if(!gameObject.activeInHierarchy)
				gameObject.SetActive(true);
		}
		else
		{
			if(gameObject.activeInHierarchy)
				gameObject.SetActive(false);
		}
	}
}
