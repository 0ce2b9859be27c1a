/*
 * Checks the boot and the scene flow run by ApplicationInitialization and UnitySceneManager. The
 * first test starts from the loading scene. Once the menu is active and loading has stopped, it
 * checks that initialisation ran exactly once, that a single ApplicationInitialization exists and
 * that the common and garage scenes are loaded alongside. The second test records
 * UnitySceneManager's started and finished events across a trip to the game and back to the menu.
 * Both tests subscribe to static events inside try and unsubscribe in finally, so a failing
 * assertion cannot leave a handler recording during later tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Boot
{
	public class BootTests : EngineTest
	{
		[Fact]
		public void LoadingSceneInitialisesOnceAndOpensTheMenu()
		{
			int initialized = 0;
			Action count = () => initialized++;
			ApplicationInitialization.InitializedEvent += count;
			try
			{
				SceneManager.LoadScene("loading");
				PlayerLoop.Frame();
				new GameObject("LoadSceneAfterInit", typeof(LoadSceneAfterInit));

				PlayerLoop.Seconds(1.9f);
				// There is still no ApplicationInitialization after 1.9 seconds. The assertions
				// after the menu opens show that one then exists, exactly once.
				Assert.Null(UnityEngine.Object.FindObjectOfType<ApplicationInitialization>());

				Assert.True(PlayerLoop.Until(() => SceneManager.GetActiveScene().name == "menu" && !UnitySceneManager.IsLoading, 600));
				PlayerLoop.Seconds(1f);
				Assert.Equal(1, initialized);
				Assert.True(ApplicationInitialization.IsInitialized);
				Assert.Single(UnityEngine.Object.FindObjectsOfType<ApplicationInitialization>());
				Assert.True(SceneManager.GetSceneByName("common").isLoaded);
				Assert.True(SceneManager.GetSceneByName("garage").isLoaded);
				Assert.Empty(PlayerLoop.Exceptions);
			}
			finally
			{
				ApplicationInitialization.InitializedEvent -= count;
			}
		}

		[Fact]
		public void SceneFlowToTheGameAndBackRaisesStartedThenFinished()
		{
			List<string> events = new List<string>();
			Action<string> started = name => events.Add("started " + name);
			Action<string> finished = name => events.Add("finished " + name);
			UnitySceneManager.LoadSceneStarted += started;
			UnitySceneManager.LoadSceneFinished += finished;
			try
			{
				// SceneryName picks the scenery, so the game scene request below ends in
				// game_city.
				Settings.GameSettings.Instance.levelSettings.SceneryName = "city";
				UnitySceneManager.LoadUnityScene(UnitySceneManager.GameSceneName);
				// This menu request arrives while the game load is still running. The events
				// checked below show that no menu load started during these frames.
				UnitySceneManager.LoadUnityScene(UnitySceneManager.MenuSceneName);
				Assert.True(UnitySceneManager.IsLoading);
				PlayerLoop.Frames(2);

				// The started event carries the requested name game, while finished carries the
				// loaded scene game_city. Game and common stay loaded with it, and garage is
				// unloaded.
				Assert.Equal(new[] { "started game", "finished game_city" }, events);
				Assert.Equal("game_city", SceneManager.GetActiveScene().name);
				Assert.True(SceneManager.GetSceneByName("game").isLoaded);
				Assert.True(SceneManager.GetSceneByName("common").isLoaded);
				Assert.False(SceneManager.GetSceneByName("garage").isLoaded);

				events.Clear();
				UnitySceneManager.LoadUnityScene(UnitySceneManager.MenuSceneName);
				PlayerLoop.Frames(2);
				Assert.Equal(new[] { "started menu", "finished menu" }, events);
				// Coming back records game as the previous scene and loads garage again.
				Assert.True(UnitySceneManager.PreviousSceneEquals(UnitySceneManager.GameSceneName));
				Assert.True(SceneManager.GetSceneByName("garage").isLoaded);
			}
			finally
			{
				UnitySceneManager.LoadSceneStarted -= started;
				UnitySceneManager.LoadSceneFinished -= finished;
			}
		}
	}
}
