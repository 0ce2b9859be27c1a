using UnityEngine;

/// <summary>
/// Marks an object to be shown by the radar (MRRadar) and the map (MRMap) while it is enabled.
/// </summary>
public class MRObjectDetectedOnRadar : MonoBehaviour
{
	public Radar3DObjectType objectType;

	/// <summary>
	/// The radar only shows objects with this set.
	/// </summary>
	public bool alwaysShowOnRadar = true;

	/// <summary>
	/// Map pointers follow the object when set; otherwise they stay where it was registered.
	/// </summary>
	public bool updateRadarPosition = true;

	private void OnEnable()
	{
		if (MRRadar.Instance != null)
		{
			MRRadar.Instance.RegisterObject(this);
		}

		if (MRMap.Instance != null)
		{
			MRMap.Instance.RegisterObject(this);
		}
	}

	private void OnDisable()
	{
		if (MRRadar.Instance != null)
		{
			MRRadar.Instance.UnregisterObject(this);
		}

		if (MRMap.Instance != null)
		{
			MRMap.Instance.UnregisterObject(this);
		}
	}
}
