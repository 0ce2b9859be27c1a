/*
 * Switches between groups of lighting objects using a parameter dictionary chosen for the device's
 * performance level. InitFunctionalityParams builds localParameters from the inspector lists. It
 * stores each entry's lighting type name under the lowercased functionality name. SetParameters
 * later reads that same key back, parses the value as a LightingType, activates the objects tagged
 * with that type and deactivates the rest. The key format written in one method and read in the
 * other is the only link between them, so both must keep building it the same way.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeLightingOnTargetPerformance : ChangeParametersOnTargetPerformanceBaseClass
{

    /// <summary>
    /// Each entry becomes one class parameter record, keyed by its devicePerformanceClass.
    /// </summary>
    public List<PerClassLighting> perClassParams = new List<PerClassLighting>();
    public List<PerDeviceLighting> perDeviceParams = new List<PerDeviceLighting>();

    /// <summary>
    /// Each entry pairs a scene object with the lighting type that enables it; several entries may
    /// share a type, and all of them are toggled together.
    /// </summary>
    public List<LightingHelperClass> lightingObjects = new List<LightingHelperClass>();
    [System.Serializable]
    public class LightingHelperClass
    {
        public LightingType lightingType;
        public GameObject lightingObject;
    }

    /// <summary>
    /// Returns true only when the key is present and its value names a defined LightingType; a null
    /// or empty dictionary, a missing key or an unknown value leaves every object untouched and
    /// returns false.
    /// </summary>
    protected override bool SetParameters(Dictionary<string, string> parameters)
    {
        bool returnValue = false;
        if (parameters != null && parameters.Count > 0)
        {
            Debug.Log("LightingParameters.Count : " + parameters.Count);

            string paramValue;
            // The lookup key is the functionality name in lowercase, the same form
            // InitFunctionalityParams writes.
            if (parameters.TryGetValue(functionality.ToString().ToLower(), out paramValue))
            {
                // Given a string, Enum.IsDefined matches member names exactly and
                // case-sensitively, so a lowercased value would fail here and change nothing.
                if (System.Enum.IsDefined(typeof(LightingType), paramValue))
                {
                    LightingType _lightingType = (LightingType)System.Enum.Parse(typeof(LightingType), paramValue);
                    // NONE turns every listed object off, whatever type it is tagged with.
                    if (_lightingType == LightingType.NONE)
                    {
                        // all lighting should be off:
                        for (int i = 0; i < lightingObjects.Count; i++)
                        {
                            if (lightingObjects[i].lightingObject != null)
                            {
                                lightingObjects[i].lightingObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        // Example: with entries typed A, B, A and the value "A", entries 0 and 2
                        // are activated and entry 1 is deactivated; entries with a null object are
                        // skipped.
                        for (int i = 0; i < lightingObjects.Count; i++)
                        {
                            if (lightingObjects[i].lightingType != _lightingType)
                            {
                                if (lightingObjects[i].lightingObject != null)
                                {
                                    lightingObjects[i].lightingObject.SetActive(false);
                                }
                            }
                            else
                            {
                                if (lightingObjects[i].lightingObject != null)
                                {
                                    lightingObjects[i].lightingObject.SetActive(true);
                                }
                            }
                        }
                    }
                    returnValue = true;
                }
            }
        }
        return returnValue;
    }

    protected override void InitFunctionalityParams(Performance.PerformanceFunctionality func)
    {
        // The object is rebuilt from scratch on each call; the class or device array stays unset
        // when its list is empty.
        localParameters = new Performance.DisabledFunctionalityParams();
        localParameters.functionalityType = func;
        if (perClassParams.Count > 0)
        {
            localParameters.classParams = new Performance.DisabledClassParam[perClassParams.Count];
            for (int i = 0; i < perClassParams.Count; i++)
            {
                localParameters.classParams[i] = new Performance.DisabledClassParam();
                localParameters.classParams[i].performanceClass = perClassParams[i].devicePerformanceClass;
                localParameters.classParams[i].parameters = new Dictionary<string, string>();
                // The enum name from ToString is stored so that SetParameters can parse it back
                // with Enum.Parse.
                localParameters.classParams[i].parameters[func.ToString().ToLower()] = perClassParams[i].lightingType.ToString();
            }
        }

        if (perDeviceParams.Count > 0)
        {
            localParameters.deviceParams = new Performance.DisabledDeviceParam[perDeviceParams.Count];
            for (int i = 0; i < perDeviceParams.Count; i++)
            {
                // Each device record gets a fresh dictionary holding the same single functionality
                // key.
                localParameters.deviceParams[i] = new Performance.DisabledDeviceParam();
                localParameters.deviceParams[i].parameters = new Dictionary<string, string>();
                localParameters.deviceParams[i].parameters[func.ToString().ToLower()] = perDeviceParams[i].lightingType.ToString();
            }
        }
    }
}
