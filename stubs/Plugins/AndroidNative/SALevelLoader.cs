// Stand-in for the Android-native plugin: loads a scene by name.
using UnityEngine.SceneManagement;

public class SALevelLoader : SA_Singleton<SALevelLoader>
{
	public void LoadLevel(string levelName)
	{
		SceneManager.LoadScene(levelName);
	}
}
