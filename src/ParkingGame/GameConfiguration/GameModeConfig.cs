/*
 * Mode configuration that resolves per-level settings from LevelsConfig, keyed by level name, and
 * falls back to the mode-wide values inherited from CommonConfig.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace ParkingGame.GameConfiguration {
	public class GameModeConfig : CommonConfig {
		public Dictionary<string, ModeLevelConfig> LevelsConfig {get; set;}

		public bool TryGetSceneryName(string levelName, out string sceneryName) {
			ModeLevelConfig levelConfig;
			// A level entry with an empty or null SceneryName falls through to the mode-wide
			// scenery.
			if(LevelsConfig != null && LevelsConfig.TryGetValue(levelName, out levelConfig) && !string.IsNullOrEmpty(levelConfig.SceneryName)) {
				sceneryName = levelConfig.SceneryName;
				return true;
			}
			else if(!string.IsNullOrEmpty(SceneryName)) {
				sceneryName = SceneryName;
				return true;
			}
			sceneryName = null;
			return false;
		}

		public bool TryGetVehicleType(string levelName, out VehicleType vehicleType) {
			ModeLevelConfig levelConfig;
			// Enum.IsDefined filters out values that are not VehicleType members. On total failure
			// the out value is -1 cast to VehicleType.
			if(LevelsConfig != null && LevelsConfig.TryGetValue(levelName, out levelConfig) && System.Enum.IsDefined(typeof(VehicleType), levelConfig.VehicleType)) {
				vehicleType = levelConfig.VehicleType;
				return true;
			}
			else if(System.Enum.IsDefined(typeof(VehicleType), VehicleType)) {
				vehicleType = VehicleType;
				return true;
			}
			vehicleType = (VehicleType)(-1);
			return false;
		}

		public bool TryGetCustomParameter(string levelName, string customParameterName, out string customParameterValue) {
			ModeLevelConfig levelConfig;
			// Once the level has an entry, the result comes only from that entry. A parameter
			// missing there does not fall back to the mode-wide CustomParameters.
			if(LevelsConfig != null && LevelsConfig.TryGetValue(levelName, out levelConfig))
			{
				return levelConfig.TryGetCustomParameter(customParameterName, out customParameterValue);
			}
			else if(CustomParameters != null && CustomParameters.TryGetValue(customParameterName, out customParameterValue)) {
			     return true;   
			}
			customParameterValue = null;
			return false;
		}

		public bool TryGetCustomParameter(string levelName, string customParameterName, out object customParameterValue) {
			ModeLevelConfig levelConfig;
			if(LevelsConfig != null && LevelsConfig.TryGetValue(levelName, out levelConfig))
			{
				return levelConfig.TryGetCustomParameter(customParameterName, out customParameterValue);
			}
			else if(CustomViewParameters != null && CustomViewParameters.TryGetValue(customParameterName, out customParameterValue)) {
			     return true;   
			}
			customParameterValue = null;
			return false;
		}
	}
}
