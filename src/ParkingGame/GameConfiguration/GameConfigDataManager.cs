/*
 * Lazily created singleton that loads the game configuration from the binary resource at
 * "GameConfig/GameConfig" on first access, and substitutes a default GameConfig when loading
 * yields null.
 */
using DataManagement;
using UnityEngine;

namespace ParkingGame.GameConfiguration {
	public class GameConfigDataManager : BinaryResourcesDataManager {

		private static GameConfigDataManager instance;

		public static GameConfigDataManager Instance { 
			get {
				if(instance == null) {
					instance = new GameConfigDataManager();
					instance.LoadGameConfig();
				}
				return instance;
			} 
		}

		public GameConfig Config {get; private set;}
		public GameModeConfig ModeConfig {get; private set;}

		readonly string pathBase = "GameConfig/GameConfig";
		
		/// <summary>
		/// When the mode has no entry, or ModeConfigs is null, ModeConfig keeps its previous value,
		/// which may be null, and that value is returned.
		/// </summary>
		public GameModeConfig LoadGameModeConfig(GameMode gameMode){
			if(Config == null) {
				LoadGameConfig();
			}
			GameModeConfig gameModeConfig;
			if(Config.ModeConfigs != null && Config.ModeConfigs.TryGetValue(gameMode, out gameModeConfig)) {
				ModeConfig = gameModeConfig;
			}
			return ModeConfig;
		}

		public GameConfig LoadGameConfig() {
			Config = LoadData<GameConfig>(pathBase);
			if(Config == null) {
				Config = new GameConfig();
			}
			return Config;
		}
	}
}
