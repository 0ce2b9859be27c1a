/// <summary>
/// Tracks whether the game is in the main menu, gameplay or store from menu open and close events
/// and scene loads, once Init has subscribed the single static instance to UnitySceneManager and
/// MenuManager. Menu windows are matched by name. Closing the shop, or the end-game menu, falls
/// back to the state implied by the current scene.
/// </summary>
public class GameStateAgent
{
	enum GameState{
		MainMenu, 
		Gameplay,
		Store
	}

	//:singleton
	private static readonly GameStateAgent instance = new GameStateAgent();

	/// <summary>
	/// Call once; a second call subscribes the handlers again, so every event would reach them
	/// twice.
	/// </summary>
	public static void Init(){
		instance.init();
	}

	private void init(){
		UnitySceneManager.LoadSceneStarted += HandleLoadSceneStarted;
		MenuManager.Instance.MenuOpened += HandleMenuOpened;
		MenuManager.Instance.MenuClosed += HandleMenuClosed;
	}

	private void HandleMenuOpened(MenuWindow menu){
		if(menu.name=="Shop"){
			SetGameState(GameState.Store);
		}
		if(menu.name=="EndGameMenu"){
			SetGameState(GameState.MainMenu);
		}
	}

	private void HandleMenuClosed(MenuWindow menu){
		if(menu.name=="Shop"){
			SetGameStateAccordingToScene(UnitySceneManager.CurrentSceneName);
		}
		if(menu.name=="EndGameMenu"){
			// The end-game menu reverts the state only when WindowsInCycle reports zero.
			if(MenuManager.Instance.WindowsInCycle==0){
				SetGameStateAccordingToScene(UnitySceneManager.CurrentSceneName);
			}
		}
	}

	private void HandleLoadSceneStarted(string scene){
		SetGameStateAccordingToScene(scene);
	}

	/// <summary>
	/// Scene names other than the menu and game scenes leave the state unchanged.
	/// </summary>
	private void SetGameStateAccordingToScene(string sceneName){
		if(UnitySceneManager.SceneEquals(sceneName, UnitySceneManager.MenuSceneName)){
			SetGameState(GameState.MainMenu);
		}else if(UnitySceneManager.SceneEquals(sceneName, UnitySceneManager.GameSceneName)){
			SetGameState(GameState.Gameplay);
		}
	}

	private void SetGameState(GameState gameState){
	}
}
