using UnityEngine;

/// <summary>
/// The unlock-level popup: the menu it belongs to and the level it offers to unlock. The popup on
/// the scene is the one Instance reaches.
/// </summary>
public class UnlockLevel : MonoBehaviour
{
	public static UnlockLevel Instance { get; private set; }

	public string menuName = "UnlockLevel";

	public int LevelID;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
