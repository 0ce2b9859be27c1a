// Stand-in for the vehicle-physics package: the boat controller holds its steering settings and the engine spume; no water physics runs.
using UnityEngine;

public class BoatController : MonoBehaviour
{
	public static BoatController Instance { get; private set; }

	public float steerSensivity = 1f;
	public bool autoReverse;
	public Transform engineSpume;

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
