/*
 * Shows an integer remote parameter in a count display. The value is re-read when initialization
 * completes and on each refresh, and both subscriptions are removed on destroy.
 */
using UnityEngine;

public class DisplayRemoteParamInt : MonoBehaviour
{
	public DisplayItemCount countDisplay;

	public RemoteParamName paramName;

	private void Start()
	{
		ApplicationInitialization.InitializedEvent += HandleConfigChanged;
		ApplicationInitialization.Refresh += HandleConfigChanged;
		SetFont();
	}

	private void OnDestroy()
	{
		ApplicationInitialization.InitializedEvent -= HandleConfigChanged;
		ApplicationInitialization.Refresh -= HandleConfigChanged;
	}

	private void SetFont()
	{
		// Before initialization nothing is written, and the first InitializedEvent fills the value
		// in. The 0 passed below is the fallback value.
		if (countDisplay != null && ApplicationInitialization.IsInitialized)
		{
			countDisplay.Count = PluginManagerUtil.GetRemoteParameterInt(paramName.ToString(), 0);
		}
	}

	private void HandleConfigChanged()
	{
		SetFont();
	}
}
