// Stand-in for the Unity engine: Application. The platform is Android; the host sets the persistent-data folder.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath;

		/// <summary>Set by the host (the start or a test); a temporary folder otherwise.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					dataPath = Path.Combine(Path.GetTempPath(), "game-persistent-data");
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
			// Unity offers no setter for this path; here the host may point it anywhere, and the
			// folder is created at once.
			set
			{
				dataPath = value;
				Directory.CreateDirectory(value);
			}
		}

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get; set; }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "";
		public static string identifier { get { return bundleIdentifier; } }

		/// <summary>URLs the game asked to open, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static bool QuitRequested { get; private set; }

		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
			Debug.Log("OpenURL " + url);
		}

		/// <summary>
		/// Only records the request and logs it, and the program keeps running; Unity's Quit ends
		/// the player.
		/// </summary>
		public static void Quit()
		{
			QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static void LoadLevelAdditive(string name) { SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Additive); }

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive);
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage { English = 10 }
}
