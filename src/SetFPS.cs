using UnityEngine;


public class SetFPS : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // This is only a request; vsync or platform frame caps can override it.
        Application.targetFrameRate = 60;
    }
}
