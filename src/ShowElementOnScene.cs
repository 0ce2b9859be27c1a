/*
 * Sets this GameObject's active state to stateOnScene on the named scene and to its opposite on
 * any other scene. It rechecks on Start and after every scene load finishes.
 */
using UnityEngine;

public class ShowElementOnScene : MonoBehaviour
{
	public string sceneName;

	public bool stateOnScene;

	private void Start()
	{
		UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
		SetState();
	}

	private void OnDestroy()
	{
		UnitySceneManager.LoadSceneFinished -= HandleLoadSceneFinished;
	}

	private void HandleLoadSceneFinished(string loadedSceneName)
	{
		SetState();
	}

	private void SetState()
	{
		if (UnitySceneManager.CurrentSceneEquals(sceneName))
		{
			base.gameObject.SetActive(stateOnScene);
		}
		else
		{
			base.gameObject.SetActive(!stateOnScene);
		}
	}
}
