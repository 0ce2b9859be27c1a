using UnityEngine;

/// <summary>
/// Holds the level's lift configurations; each InGameLift asks for the one with its identifier.
/// </summary>
public class LiftLevelManager : MonoBehaviour {

	private static LiftLevelManager instance;

	public LiftLevelConfig[] liftConfigs;

	public static LiftLevelManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(LiftLevelManager)) as LiftLevelManager;
			}
			return instance;
		}
	}

	/// <summary>
	/// The configuration whose identifier equals the given one, or null when the level has none for it.
	/// </summary>
	public LiftLevelConfig getMyConfig(LiftIdentifier identifier) {
		if (liftConfigs == null) {
			return null;
		}
		foreach (LiftLevelConfig config in liftConfigs) {
			if (config != null && Equals(config.liftIdentifier, identifier)) {
				return config;
			}
		}
		return null;
	}
}
