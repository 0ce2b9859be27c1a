/*
 * On its first frame, logs a warning if sceneName is null or empty; otherwise it resets
 * Time.timeScale to 1 and then yields once.
 */
using System.Collections;
using UnityEngine;

public class LoadSceneOnStart : MonoBehaviour 
{
	public string sceneName = UnitySceneManager.MenuSceneName;
	
	private IEnumerator Start() 
	{
		if (string.IsNullOrEmpty(sceneName))
		{
			Debug.LogWarning("Scene name is not set");
		}
		else
		{
			Time.timeScale = 1f;
		}
        
		yield return null;
	}
}
