using System.Collections.Generic;

namespace ParkingGame.GameConfiguration {
	public class GameConfig {
		public Dictionary<GameMode, GameModeConfig> ModeConfigs {get; set;}
		/// <summary>
		/// The order in which modes follow each other when the last level of a mode is finished.
		/// </summary>
		public GameMode[] GameModeOrder {get; set;}
		public TimeSettings TimeSettings {get; set;}
		public ScoringMode ScoringMode {get; set;}
		/// <summary>
		/// Whether a regular crash ends the game; a cruel crash always does.
		/// </summary>
		public bool EndGameAtCrash {get; set;}

		public GameConfig() {
			ModeConfigs = new Dictionary<GameMode, GameModeConfig>();
			GameModeOrder = new GameMode[0];
			TimeSettings = new TimeSettings();
		}

		/// <summary>
		/// Reads the level's (or else the mode's) CustomViewParameters entry.
		/// </summary>
		public bool TryGetCustomParameter(GameMode gameMode, string levelName, string customParameterName, out object customParameterValue) {
			GameModeConfig modeConfig;
			if(ModeConfigs != null && ModeConfigs.TryGetValue(gameMode, out modeConfig) && modeConfig != null) {
				return modeConfig.TryGetCustomParameter(levelName, customParameterName, out customParameterValue);
			}
			customParameterValue = null;
			return false;
		}

		/// <summary>
		/// Mode-wide parameters are kept in the mode's CustomViewParameters under the parameter's name.
		/// </summary>
		public bool TryGetCustomParameter(GameMode gameMode, SimpleConfigurationParameters parameter, out object parameterValue) {
			GameModeConfig modeConfig;
			if(ModeConfigs != null && ModeConfigs.TryGetValue(gameMode, out modeConfig) && modeConfig != null && modeConfig.CustomViewParameters != null) {
				return modeConfig.CustomViewParameters.TryGetValue(parameter.ToString(), out parameterValue);
			}
			parameterValue = null;
			return false;
		}
	}
}
