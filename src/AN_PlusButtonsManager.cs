/*
 * Keeps a registry of plus-one buttons that survives scene loads and passes platform callbacks on
 * to them. When the app resumes from a pause, every registered button is refreshed. A click
 * message carrying a numeric id fires the click action on each button whose ButtonId matches. A
 * button must call RegisterButton to receive either callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class AN_PlusButtonsManager : SA_Singleton<AN_PlusButtonsManager> {

	//--------------------------------------
	// INITIALIZE
	//--------------------------------------

	public List<AN_PlusButton> buttons =  new List<AN_PlusButton>();

	//--------------------------------------
	// INITIALIZE
	//--------------------------------------


	void Awake() {
		// Replacing the list here drops any buttons added before Awake runs.
		buttons =  new List<AN_PlusButton>();
		DontDestroyOnLoad(gameObject); 
	}




	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------

	public void RegisterButton(AN_PlusButton b) {
		buttons.Add(b);
	}



	//--------------------------------------
	// PRIVATE METHODS
	//--------------------------------------




	void OnApplicationPause(bool IsPaused) {
		if (!IsPaused) {


			foreach(AN_PlusButton b in buttons) {
				b.Refresh();	
			}

			Debug.Log("+1 buttons refreshed");

		}
	}
	
	void OnPlusClicked(string data) {
		// Convert.ToInt32 throws on a non-numeric string. If several buttons share an id, all of
		// them fire.
		int id =  Convert.ToInt32(data);

		foreach(AN_PlusButton b in buttons) {
			if(b.ButtonId.Equals(id)) {
				b.FireClickAction();
			} 
		}
	}
	
}
