// Stand-in for the Unity engine: SceneManager. Scenes hold no objects; a single load destroys every object not kept by
// DontDestroyOnLoad, sets the active scene and raises sceneLoaded (and OnLevelWasLoaded); additive loads keep objects.
// Loads complete at the start of the next frame, as in Unity.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly string sceneName;

		internal Scene(string name) { sceneName = name; }

		public string name { get { return sceneName ?? ""; } }
		public bool isLoaded { get { return SceneManager.loadedScenes.Contains(name); } }
	}

	public static class SceneManager
	{
		internal static readonly List<string> loadedScenes = new List<string>();
		static readonly Dictionary<string, int> buildIndices = new Dictionary<string, int>();
		static string activeScene = "";

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;

		internal static string ActiveSceneName { get { return activeScene; } }

		public static int sceneCount { get { return loadedScenes.Count; } }
		public static Scene GetActiveScene() { return new Scene(activeScene); }
		public static Scene GetSceneByName(string name) { return new Scene(loadedScenes.Contains(name) ? name : null); }

		internal static int BuildIndex(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			int index;
			if (!buildIndices.TryGetValue(name, out index))
			{
				// Indices follow the order in which names are first asked for (the first gets 0,
				// the next 1), not the build settings order that Unity passes to OnLevelWasLoaded.
				index = buildIndices.Count;
				buildIndices[name] = index;
			}
			return index;
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation operation = new AsyncOperation();
			PlayerLoop.AtFrameStart(() =>
			{
				Complete(sceneName, mode);
				operation.Complete();
			});
			return operation;
		}

		static void Complete(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in GameObject.Live.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad) go.DestroyNow();
				foreach (string old in loadedScenes.ToArray())
					if (sceneUnloaded != null) sceneUnloaded(new Scene(old));
				loadedScenes.Clear();
				activeScene = sceneName;
				Time.levelLoadTime = Time.time;
			}
			// Loading the same name additively a second time adds no second entry here, while
			// Unity loads another copy.
			if (!loadedScenes.Contains(sceneName)) loadedScenes.Add(sceneName);
			Debug.Log("Scene loaded: " + sceneName + " (" + mode + ")");
			if (sceneLoaded != null) sceneLoaded(new Scene(sceneName), mode);
			if (mode == LoadSceneMode.Single) PlayerLoop.SendToAll("OnLevelWasLoaded", BuildIndex(sceneName));
		}

		internal static void ResetScenes()
		{
			loadedScenes.Clear();
			activeScene = "";
			sceneLoaded = null;
			sceneUnloaded = null;
		}
	}
}
