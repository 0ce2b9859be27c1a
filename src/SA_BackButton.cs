/*
 * Back button that survives scene loads and returns to the scene where it was first created. The
 * first instance stores that scene's name in the static firstLevel and is kept across loads, while
 * any later instance destroys itself in Start. In the first scene its renderer and collider are
 * off, and in every other scene they are on. A click loads firstLevel through SALevelLoader.
 */
using UnityEngine;

using System;

public class SA_BackButton : DefaultPreviewButton  {

	public static string firstLevel = string.Empty;
	private string  currentLevel   = string.Empty;

	private Renderer   rendererComponent;
	private Collider   colliderComponent;

	private bool initialized = false;


	void Awake() {
		Initialize();
	}
	
	
	void Start () {
		if(firstLevel != string.Empty) {
            Destroy(gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
			
			if(firstLevel == string.Empty) {
				firstLevel = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
				currentLevel = firstLevel;
				SwitchState();
			}
		}
	}



	void OnLevelWasLoaded(int level) {
		// Components are fetched here as well if Awake has not yet done so, since SwitchState
		// needs them.
		if(!initialized) {
			Initialize();
		}

		currentLevel = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		SwitchState();
	}
	
	

	void Initialize() {
		rendererComponent = GetComponent<Renderer>();
		colliderComponent = GetComponent<Collider>();
		
		initialized = true;
	}
	
	void SwitchState() {
		if(currentLevel.Equals(firstLevel)) {
			rendererComponent.enabled = false;
			colliderComponent.enabled = false;
		} else {
			rendererComponent.enabled = true;
			colliderComponent.enabled = true;
		}
	}


	protected override void OnClick () {
		base.OnClick ();

		GoBack ();
	}

	private void GoBack () {
        SA_Singleton<SALevelLoader>.instance.LoadLevel(firstLevel);
		
	}
	
}
