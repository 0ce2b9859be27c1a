/*
 * Serializable pairing of a GameMode, an ObserverCollider and an app ID; the constructor that
 * takes only an app ID stores the mode as -1 cast to GameMode.
 */
using UnityEngine;

[System.Serializable]
public class ModeObject  {
	public GameMode mode;
	public ObserverCollider collider;
	public string appID;

	public ModeObject() {
		
	}

	public ModeObject(string appID) : this(( GameMode)(-1), appID) {
	}

	public ModeObject(GameMode mode, string appID) {
		this.mode = mode;
		this.appID = appID;
	}
}
