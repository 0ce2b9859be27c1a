/*
 * Adds name lookups to a level's CommonConfig: strings from CustomParameters, objects from
 * CustomViewParameters. A null dictionary or a missing key gives false and null.
 */
namespace ParkingGame.GameConfiguration {
	public class ModeLevelConfig : CommonConfig {
		public bool TryGetCustomParameter(string customParameterName, out string customParameterValue) {
			if(CustomParameters != null && CustomParameters.TryGetValue(customParameterName, out customParameterValue)) {
				return true;
			}
			customParameterValue = null;
			return false;
		}

		/// <summary>
		/// The out argument's type picks the overload: an object variable reads
		/// CustomViewParameters.
		/// </summary>
		public bool TryGetCustomParameter(string customParameterName, out object customParameterValue) {
			if(CustomViewParameters != null && CustomViewParameters.TryGetValue(customParameterName, out customParameterValue)) {
				return true;
			}
			customParameterValue = null;
			return false;
		}
	}
}
