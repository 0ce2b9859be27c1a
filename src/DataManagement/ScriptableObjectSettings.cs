/*
 * Base for settings assets kept under Resources/Configuration/. LoadSettingsResource joins the
 * subdirectory and file name directly, so a non-empty subdirectory needs its own trailing slash.
 */
using UnityEngine;

namespace DataManagement
{
    public class ScriptableObjectSettings : ScriptableObject
    {
        protected static readonly string SettingsDirectory = "Configuration/";

        protected static string DirectoryPath
        {
            get { return "Assets/Resources/" + SettingsDirectory; }
        }

        protected static T LoadSettingsResource<T>(string fileName, string subdirectory) where T : ScriptableObjectSettings

        {
            return Resources.Load(SettingsDirectory + subdirectory + fileName) as T;
        }
    }
}
