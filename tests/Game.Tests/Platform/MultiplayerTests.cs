/*
 * Checks the async multiplayer client. With the service unavailable, availability-driven elements
 * show and hide, and the start command leaves the menu scene in place. A theory passes primary
 * data and category strings to TryParsePrimaryData, and whenever parsing succeeds it checks that
 * GeneratePrimaryData writes back the same primary string.
 */
using PluginAgents.ValvitixAsyncMultiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Platform
{
	public class MultiplayerTests : PlatformTest
	{
		[Fact]
		public void UnavailableServiceHidesMultiplayerAndStartDoesNothing()
		{
			SceneManager.LoadScene(UnitySceneManager.MenuSceneName);
			PlayerLoop.Frame();
			GameObject challenge = new GameObject("Challenge", typeof(ShowElementWithValvitixAsyncMultiplayerAvailable));
			GameObject offline = new GameObject("Offline");
			offline.SetActive(false);
			// stateWithMultiplayer false reverses the element, so it stays shown when multiplayer
			// is not available.
			offline.AddComponent<ShowElementWithValvitixAsyncMultiplayerAvailable>().stateWithMultiplayer = false;
			offline.SetActive(true);
			GameObject start = new GameObject("Start");
			start.SetActive(false);
			start.AddComponent<BoxCollider>();
			start.AddComponent<ObserverCollider>();
			start.AddComponent<Button>();
			start.AddComponent<StartValvitixAsyncMultiplayerGameCommand>();
			start.SetActive(true);
			PlayerLoop.Frame();

			// A touch down followed by a touch up on the collider makes a full tap on the start
			// button.
			start.GetComponent<ObserverCollider>().OnTouchDown(new ObserverTouch());
			start.GetComponent<ObserverCollider>().OnTouchUp(new ObserverTouch());
			// A second of frames gives any scene change time to begin, yet the menu scene must
			// still be active.
			PlayerLoop.Seconds(1f);

			Assert.False(ValvitixAsyncMultiplayerManager.IsMultiplayerAvailable());
			Assert.False(challenge.activeSelf);
			Assert.True(offline.activeSelf);
			Assert.Equal(UnitySceneManager.MenuSceneName, SceneManager.GetActiveScene().name);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		/// <summary>
		/// Primary data reads as vehicle:seed and the category as mode_level, so "3:42" with
		/// "Template_level02" gives vehicle 3, seed 42 and level02. A bad category still fills
		/// vehicle and seed but fails. A primary without a colon, with a non-number or empty fails
		/// with both left at 0.
		/// </summary>
		[Theory]
		[InlineData("3:42", "Template_level02", true, 3, 42, "level02")]
		[InlineData("3:42", "Template_level_02", false, 3, 42, null)]
		[InlineData("3:42", "Nowhere_level02", false, 3, 42, null)]
		[InlineData("3-42", "Template_level02", false, 0, 0, null)]
		[InlineData("x:42", "Template_level02", false, 0, 0, null)]
		[InlineData("", "Template_level02", false, 0, 0, null)]
		public void ChallengeDataIsReadBackFromItsPrimaryDataAndCategory(string primary, string category, bool parsed, int vehicle, int seed, string level)
		{
			MultiplayerData data;
			Assert.Equal(parsed, MultiplayerData.TryParsePrimaryData(primary, category, out data));

			Assert.Equal(vehicle, (int)data.enemyVehicle);
			Assert.Equal(seed, data.randomSeed);
			Assert.Equal(level, data.levelName);
			// Only parsed data is written back, and it must reproduce the input exactly.
			if (parsed) Assert.Equal(primary, data.GeneratePrimaryData());
		}
	}
}
