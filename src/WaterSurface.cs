using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class WaterSurface : MonoBehaviour 
{
	/// <summary>
	/// The low water GameObject with child components.
	/// </summary>
	public GameObject lowWater;
	
	/// <summary>
	/// The high water GameObject with child components.
	/// </summary>
	public GameObject hqWater;

	public float waveXMotion1 = 0.08f;
	public float waveYMotion1 = 0.015f;
	public float waveFreq1;
	public float waveFreq2 = 1.3f;
	public float waveXMotion2 = 0.025f;
	public float waveYMotion2 = 0.1f;
	public float waveFreq3 = 0.3f;
	public float waveXMotion3 = 0.125f;
	public float waveYMotion3 = 0.03f;
	
	public int waterDragFactor = 8;

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    void Start ()
    {
		UpdateQuality();
		// Re-evaluated whenever the performance class changes; OnDestroy removes the handler
		// again.
		Performance.DevicePerformance.Instance.PerformanceClassChanged += UpdateQuality;
    }
	
    private void UpdateQuality()
	{
		// The collider is forced to trigger on every quality update.
		GetComponent<Collider>().isTrigger = true;
		if (IsSlowDevice())
		{
			// The replacement is enabled before the other one is disabled, so one variant is
			// always active.
			lowWater.SetActive(true);
			hqWater.SetActive(false);
		}
		else
		{
			hqWater.SetActive(true);
			lowWater.SetActive(false);
		}
	}

	/// <summary>
	/// Evaluates whether this is a slower device (based on DevicePerformance).
	/// </summary>
	/// <returns><c>true</c>, if slow device, <c>false</c> otherwise.</returns>
	private bool IsSlowDevice()
	{
		// Medium_Slow and every slower class count as slow.
		if (Performance.DevicePerformance.Instance.ClassSlowerEqual(Performance.DevicePerformanceClass.Medium_Slow))
		{
			return true;
		}
		return false;
	}

	void OnDestroy()
	{
		// The instance may already be gone during teardown, so it is checked before unsubscribing.
		if(Performance.DevicePerformance.Instance != null){
			Performance.DevicePerformance.Instance.PerformanceClassChanged -= UpdateQuality;
		}
	}
}
