/*
 * Turns per-device quality names into performance parameters and applies them to Unity's quality
 * settings. InitFunctionalityParams builds the local parameter set for the quality-settings
 * functionality, with one device entry per DevicesClass element. Each entry is a dictionary whose
 * "quality" key holds that element's quality name. SetParameters reads the same key back and
 * selects the Unity quality level with that name.
 */
using Performance;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ParkingGame.HUDScaler
{
    public class HookBehaviour : ChangeParametersOnTargetPerformanceBaseClass
    {
        [Serializable]
        public class QualityDeviceChange
        {
            public string qualitySettingName;
        }

        public QualityDeviceChange[] DevicesClass;

        readonly string qualityParamName = "quality";

        /// <summary>
        /// Returns true whenever the "quality" key is present, even if no quality level has that
        /// name; in that case the current level stays as it is. A null or empty dictionary returns
        /// false.
        /// </summary>
        protected override bool SetParameters(Dictionary<string, string> parameters)
        {
            bool paramsPassed = false;
            if (parameters != null && parameters.Count > 0)
            {
                if (parameters.TryGetValue(qualityParamName, out string value))
                {
                    paramsPassed = true;
                    // Names must match exactly, including case, and the first match wins: with
                    // levels Low, Medium, High and value "Medium", level 1 is set.
                    for (int i = 0; i < QualitySettings.names.Length; i++)
                    {
                        if (QualitySettings.names[i] == value)
                        {
                            Debug.Log("[ ROBIN ] >>> : Setting Quality to: " + value);
                            QualitySettings.SetQualityLevel(i);
                            break;
                        }
                    }
                }
            }

            return paramsPassed;
        }

        protected override void InitFunctionalityParams(PerformanceFunctionality func)
        {
            localParameters = new DisabledFunctionalityParams();

            localParameters.functionalityType = PerformanceFunctionality.QUALITY_SETTINGS;

            // With an empty DevicesClass, deviceParams stays unassigned.
            if (DevicesClass.Length > 0)
            {
                localParameters.deviceParams = new DisabledDeviceParam[DevicesClass.Length];

                for (int i = 0; i < DevicesClass.Length; i++)
                {
                    localParameters.deviceParams[i] = new DisabledDeviceParam();
                    localParameters.deviceParams[i].parameters = new Dictionary<string, string>();
                    localParameters.deviceParams[i].parameters[qualityParamName] = (DevicesClass[i].qualitySettingName);
                }
            }
        }
    }
}
