/*
 * Holds the per-menu configurations for controller navigation and loads them as a settings
 * resource from a fixed file name and subdirectory.
 */
using UnityEngine;

namespace ControllerMenuSupport
{
	public class ControllerMenuSupportSettings : DataManagement.ScriptableObjectSettings
	{
		private const string fileName = "ControllerMenuSupportSettings";
		private const string fileSubdirectory = "ControllerMenuSupport/";

		public MenuConfiguration[] menuConfigurations;

		public static ControllerMenuSupportSettings LoadSettings()
		{
			return DataManagement.ScriptableObjectSettings.LoadSettingsResource<ControllerMenuSupportSettings>( fileName, fileSubdirectory );
		}
	}
}
