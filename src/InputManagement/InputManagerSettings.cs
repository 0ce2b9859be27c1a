/*
 * Loads a settings asset named InputManagerSettings from the InputManager subdirectory through
 * ScriptableObjectSettings; the asset holds InControl profile data and LAN controller settings.
 */
using DataManagement;
using System;
using UnityEngine;

namespace InputManagement
{
    public class InputManagerSettings : ScriptableObjectSettings
    {
        private const string fileName = "InputManagerSettings";
        private const string fileSubdirectory = "InputManager/";

        public InControlSettings inControlSettings;
        public LanControllerSettings lanContollerSettings;

        public static InputManagerSettings LoadSettings()
        {
            return LoadSettingsResource<InputManagerSettings>(fileName, fileSubdirectory);
        }
    }

    [Serializable]
    public class InControlSettings
    {
        /// <summary>
        /// Arrays of custom and alternative device profiles, serialized with the settings asset.
        /// </summary>
        public CustomInControlProfile[] customInControlProfiles;
        public AlternativeDeviceProfiles[] alternativeDeviceProfiles;
    }
}
