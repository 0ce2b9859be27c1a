using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part. It sets the persistent-data and resources folders, opens the loading scene holding
/// a LoadSceneAfterInit (as that scene would), then runs frames until the menu scene is active or the time limit passes.
/// </summary>
public static class Program
{
	const float TimeLimitSeconds = 60f;

	public static int Main(string[] args)
	{
		string root = FindRoot();
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent-data");
		Resources.RootPath = Path.Combine(root, "src", "Resources");

		SceneManager.LoadScene(UnitySceneManager.LoadingSceneName);
		PlayerLoop.Frame();
		new GameObject("LoadSceneAfterInit", typeof(LoadSceneAfterInit));

		bool reached = PlayerLoop.Until(InMenu, Mathf.CeilToInt(TimeLimitSeconds / PlayerLoop.FrameStep));
		Console.WriteLine(reached
			? "Reached the " + UnitySceneManager.MenuSceneName + " scene after " + Time.realtimeSinceStartup.ToString("0.00") + " s (" + SceneManager.sceneCount + " scenes loaded)."
			: "The " + UnitySceneManager.MenuSceneName + " scene was not reached within " + TimeLimitSeconds + " s.");
		return reached ? 0 : 1;
	}

	static bool InMenu()
	{
		return SceneManager.GetActiveScene().name == UnitySceneManager.MenuSceneName && !UnitySceneManager.IsLoading && ApplicationInitialization.IsInitialized;
	}

	static string FindRoot()
	{
		for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Game.sln"))) return dir.FullName;
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Game.sln"))) return dir.FullName;
		return Directory.GetCurrentDirectory();
	}
}
