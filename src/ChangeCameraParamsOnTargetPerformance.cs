/*
 * Sets the attached camera's far clip plane from performance settings. Inspector arrays become
 * parameter dictionaries keyed by "distance", and SetParameters reads that key back, parses it and
 * applies it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeCameraParamsOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass
{
	[System.Serializable]
	public class CameraClassParameters
	{
		public Performance.DevicePerformanceClass devicePerformance;
		public float distance;
	}

	[System.Serializable]
	public class CameraDeviceParameters
	{
		public float distance;
	}

	public CameraClassParameters[] cameraClassParameters;
	public CameraDeviceParameters[] cameraDeviceParameters;

	private readonly string distanceParamName = "distance";

	protected override void Awake()
	{
		// Assigned before calling base.Awake, so the value is in place during the base
		// initialization.
		functionality = Performance.PerformanceFunctionality.CAMERA_SETTINGS;
		base.Awake();
	}

	protected override bool SetParameters(Dictionary<string, string> parameters)
	{
		bool changed = false;
        Debug.Log("params is null " + (parameters == null));
		if(parameters != null)
        {
			Debug.Log("parameters.Count " + parameters.Count);
        }
		string distanceParamStr;
		float distance;
		// Missing, empty or unparsable input leaves the camera untouched and returns false. Only a
		// parsed distance reports a change.
		if(parameters != null && parameters.Count > 0 && parameters.TryGetValue(distanceParamName, out distanceParamStr))
		{
            if (float.TryParse(distanceParamStr, out distance))
			{
                Debug.Log("SETTING DISTANCE " + distance);
                // Example: a stored "150.00" parses to 150, so anything farther than 150 units
                // from the camera is clipped.
                GetComponent<Camera>().farClipPlane = distance;
				changed = true;
			}
		}
		return changed;
	}

	protected override void InitFunctionalityParams(Performance.PerformanceFunctionality func)
	{
		localParameters = new Performance.DisabledFunctionalityParams();
		localParameters.functionalityType = func;
		// An empty array leaves classParams or deviceParams unassigned rather than set to an empty
		// array.
		if(cameraClassParameters.Length > 0)
		{
			localParameters.classParams = new Performance.DisabledClassParam[cameraClassParameters.Length];
			for(int i = 0; i < cameraClassParameters.Length; ++i)
			{
				localParameters.classParams[i] = new Performance.DisabledClassParam();
				localParameters.classParams[i].performanceClass = cameraClassParameters[i].devicePerformance;
				localParameters.classParams[i].parameters = new Dictionary<string, string>();
				// Stored as text with two decimals, so a distance of 80.5 becomes "80.50" before
				// SetParameters parses it back.
				localParameters.classParams[i].parameters [distanceParamName] = cameraClassParameters [i].distance.ToString("F2");
			}
		}

		if(cameraDeviceParameters.Length > 0)
		{
			localParameters.deviceParams = new Performance.DisabledDeviceParam[cameraDeviceParameters.Length];
			for(int i = 0; i < cameraDeviceParameters.Length; ++i)
			{
				// Device entries carry only the distance. Unlike class entries, they get no
				// performance class here.
				localParameters.deviceParams[i] = new Performance.DisabledDeviceParam();
				localParameters.deviceParams[i].parameters = new Dictionary<string, string>();
				localParameters.deviceParams[i].parameters [distanceParamName] = cameraDeviceParameters [i].distance.ToString("F2");
			}
		}
	}
}
