using UnityEngine;

/// <summary>
/// The helicopter of the level. While one is present, CyclicController feeds its cyclic input channels.
/// </summary>
public class HeliController : MonoBehaviour {

	public static HeliController Instance { get; private set; }

	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}
}
