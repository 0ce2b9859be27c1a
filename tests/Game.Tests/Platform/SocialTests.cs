/*
 * Drives menu commands and visibility components against the platform stubs after the plugin
 * manager starts. Command builds an inactive button so the command is configured before
 * activation, and Press simulates a tap on its ObserverCollider. The first test captures console
 * output and reads the recorded Android calls and opened URLs. The theory tests serve a config
 * file from the local config server and point xml_url at it before starting the plugin manager.
 */
using System;
using System.IO;
using ParkingGame.Achievements;
using Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
	public class SocialTests : PlatformTest
	{
		/// <summary>A touch button with the command on it, as the menus hold it.</summary>
		static T Command<T>(Action<T> setup = null) where T : ButtonCommand
		{
			GameObject go = new GameObject(typeof(T).Name);
			// The object stays inactive while components are added and setup runs, so the command
			// is configured before its activation callbacks; activating it at the end triggers
			// them.
			go.SetActive(false);
			go.AddComponent<BoxCollider>();
			go.AddComponent<ObserverCollider>();
			go.AddComponent<Button>();
			T command = go.AddComponent<T>();
			setup?.Invoke(command);
			go.SetActive(true);
			return command;
		}

		static void Press(Component button)
		{
			ObserverCollider collider = button.GetComponent<ObserverCollider>();
			// A press mirrors a tap: a touch down followed by a touch up on the same collider.
			collider.OnTouchDown(new ObserverTouch());
			collider.OnTouchUp(new ObserverTouch());
		}

		[Fact]
		public void StoreLinkLeaderboardAndShareActOnThePlatform()
		{
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			// Console output goes into log so the leaderboard and achievement messages can be
			// asserted; the finally block restores it even if a step throws.
			Console.SetOut(log);
			try
			{
				LocalConfig("xml_url", "http://127.0.0.1:9/none.xml");
				StartPluginManager();
				// Kids difficulty goes with the leaderboard_Kids id the log assertion expects.
				GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Kids;
				// Calls made while the plugin manager started are dropped, so the assertions see
				// only those from the presses and the share and copy calls.
				AndroidJavaObject.Calls.Clear();

				OpenAppStorePageCommand rate = Command<OpenAppStorePageCommand>();
				// The url has surrounding spaces, and the assertion expects it opened without
				// them.
				OpenURLCommand link = Command<OpenURLCommand>(c => c.url = " http://127.0.0.1/news ");
				OpenCurrentLeaderbordsCommand leaderboards = Command<OpenCurrentLeaderbordsCommand>();
				RegisterAchievementCommand achievement = Command<RegisterAchievementCommand>();
				// One frame lets the new components start before they are pressed.
				PlayerLoop.Frame();
				Press(rate);
				Press(link);
				Press(leaderboards);
				Press(achievement);
				ValvitixAndroidNative.Instance.OpenSharePanel("I parked it!", "Parking");
				ValvitixAndroidNative.Instance.CopyToClippboard("code");
				PlayerLoop.Frame();
			}
			finally
			{
				Console.SetOut(console);
			}

			Assert.Equal(1, PlayerPrefs.GetInt("WasAppRated"));
			Assert.Equal("http://127.0.0.1/news", Application.OpenedUrls[Application.OpenedUrls.Count - 1]);
			Assert.Contains("ShowLeaderboard leaderboard_Kids: not signed in", log.ToString());
			Assert.Contains("======ACH Achievement01 for (achievement plist ID: achievement_Achievement01)", log.ToString());
			Assert.Contains("com.tes.aidemandroidnative.MainActivity.Instance.shareText", AndroidJavaObject.Calls);
			Assert.Contains("com.tes.aidemandroidnative.MainActivity.Instance.copyToClipboard", AndroidJavaObject.Calls);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData("3", true, true)]
		[InlineData("3", false, false)]
		[InlineData("5", true, false)]
		[InlineData("", false, true)]
		public void ElementFollowsTheRemoteParameterValue(string remote, bool stateWithValue, bool active)
		{
			StartConfigServer();
			// An empty remote value means the served config leaves out VIDEO_AD_ITEM_COUNT_
			// entirely.
			Files["c.xml"] = remote == "" ? Config() : Config("VIDEO_AD_ITEM_COUNT_", remote);
			LocalConfig("xml_url", BaseUrl + "c.xml");
			Assert.True(StartPluginManager());

			GameObject go = new GameObject("Badge");
			go.SetActive(false);
			ShowElementWithRemoteParameterValue show = go.AddComponent<ShowElementWithRemoteParameterValue>();
			show.paramName = RemoteParamName.VIDEO_AD_ITEM_COUNT_;
			show.targetValue = "3";
			show.stateWithValue = stateWithValue;
			go.SetActive(true);

			// Traced cases: remote 3 matches the target 3, so stateWithValue true keeps the badge
			// active and false hides it; remote 5 with true hides it; with no parameter and false
			// it stays active.
			Assert.Equal(active, go.activeSelf);
		}

		[Theory]
		[InlineData("FALSE", "TRUE", true, true, false)]
		[InlineData("TRUE", "FALSE", false, false, false)]
		public void ElementsShowAsTheServicesSayOnceTheAppIsInitialized(string rateDisabled, string icons, bool rate, bool adIcons, bool leaderboards)
		{
			StartConfigServer();
			// Rate disable FALSE with icons TRUE should show the rate button and icons panel, the
			// reverse should hide both; the leaderboard button stays hidden either way.
			Files["c.xml"] = Config("PM_RATE_ME_DISABLE", rateDisabled, "ENABLE_ICONS", icons);
			LocalConfig("xml_url", BaseUrl + "c.xml");
			Assert.True(StartPluginManager());
			GameObject rateButton = new GameObject("Rate", typeof(ShowElementWithRateThisAppAvailable));
			GameObject iconsPanel = new GameObject("Icons", typeof(ShowElementWithAdIconsAvailable));
			GameObject leaderboardButton = new GameObject("Leaderboards", typeof(ShowElementWithGameCenterAvailable));

			// The three components set their objects' active state only once initialization
			// completes, so frames are played until it does, within a bound.
			PlayerLoop.Until(() => ApplicationInitialization.IsInitialized, 10);

			Assert.Equal(rate, rateButton.activeSelf);
			Assert.Equal(adIcons, iconsPanel.activeSelf);
			Assert.Equal(leaderboards, leaderboardButton.activeSelf);
		}
	}
}
