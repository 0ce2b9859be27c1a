/*
 * Checks the plugin code that turns outside input into game actions. This covers preview buttons
 * that send a message, open a URL or load a scene on click, onboarding results passed as JSON and
 * the DiscoverApps init call. It also checks the mapping of achievement codes and the simple plist
 * reader. Clickable builds each button inactive so its setup is done before the components start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Platform
{
	public class PluginDataTests : PlatformTest
	{
		/// <summary>
		/// Counts Refresh calls so the send-message button can be checked.
		/// </summary>
		class Receiver : MonoBehaviour
		{
			public int calls;
			void Refresh() { calls++; }
		}

		/// <summary>
		/// The setup delegate fills the action's fields while the object is inactive, before its
		/// Awake and OnEnable run.
		/// </summary>
		static T Clickable<T>(System.Action<T> setup) where T : SAOnClickAction
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			go.AddComponent<BoxCollider>();
			go.AddComponent<DefaultPreviewButton>();
			T action = go.AddComponent<T>();
			setup(action);
			go.SetActive(true);
			return action;
		}

		[Fact]
		public void NativeMessagesAndPreviewClicksReachTheGame()
		{
			Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
			SASendMessageOnClick send = Clickable<SASendMessageOnClick>(a => { a.Reciver = receiver.gameObject; a.MethodName = "Refresh"; });
			SAOpenUrlOnClick open = Clickable<SAOpenUrlOnClick>(a => a.url = "http://127.0.0.1/more-games");
			SALoadedSceneOnClick load = Clickable<SALoadedSceneOnClick>(a => a.levelName = "garage");
			AOBManager onboarding = new GameObject("AOBManager").AddComponent<AOBManager>();
			List<string> completed = new List<string>();
			onboarding.AOBSuccessEvent = (reachedEnd, storeVisited) => completed.Add(reachedEnd + "/" + storeVisited);
			// The static plugin reference and the recorded Android calls are cleared, so the init
			// call found later comes from this DiscoverApps.
			DiscoverApps.discoverAppsPlugin = null;
			AndroidJavaObject.Calls.Clear();
			new GameObject("DiscoverApps", typeof(DiscoverApps));
			PlayerLoop.Frame();

			// OnMouseUpAsButton is sent directly as the click on each preview button.
			send.SendMessage("OnMouseUpAsButton");
			open.SendMessage("OnMouseUpAsButton");
			load.SendMessage("OnMouseUpAsButton");
			onboarding.SendMessage("AOBSuccess", "{\"reachedEnd\":false,\"visitedStore\":true}");
			// The JSON result reports reachedEnd false and visitedStore true. A null result is
			// expected to come out as reached end without a store visit, giving "True/False".
			onboarding.SendMessage("AOBSuccess", null);
			PlayerLoop.Frames(2);

			Assert.Equal(1, receiver.calls);
			Assert.Contains("http://127.0.0.1/more-games", Application.OpenedUrls);
			Assert.Equal("garage", SceneManager.GetActiveScene().name);
			Assert.Equal(new[] { "False/True", "True/False" }, completed);
			Assert.Contains("com.ar.discoveringapponphone.DiscoverApps.instance.init", AndroidJavaObject.Calls);
			Assert.Empty(PlayerLoop.Exceptions);
		}

		[Theory]
		[InlineData(0, GPAchievementState.STATE_UNLOCKED, GPAchievementType.TYPE_STANDARD)]
		[InlineData(1, GPAchievementState.STATE_REVEALED, GPAchievementType.TYPE_INCREMENTAL)]
		[InlineData(2, GPAchievementState.STATE_HIDDEN, GPAchievementType.TYPE_INCREMENTAL)]
		public void PlayGamesCodesMapToAchievementStateAndType(int code, GPAchievementState state, GPAchievementType type)
		{
			// Codes 0, 1 and 2 give unlocked standard, revealed incremental and hidden incremental
			// achievements.
			Assert.Equal(state, PlayServiceUtil.GetAchievementStateById(code));
			Assert.Equal(type, PlayServiceUtil.GetAchievementTypeById(code));
		}

		[Fact]
		public void PlistValuesReadAsTextWithFlagsAndNestedEntriesFlattened()
		{
			// Strings keep their spaces, and true and false tags become "true" and "false". A
			// nested dict or an array becomes an empty string with its inner keys dropped, and
			// integers keep their text.
			Dictionary<string, string> plist = PlistSimpleReader.LoadPlist(
				"<?xml version=\"1.0\"?><plist version=\"1.0\"><dict><key>a</key><string> x </string><key>b</key><true/>" +
				"<key>c</key><false/><key>d</key><dict><key>e</key><string>f</string></dict><key>g</key><array/><key>h</key><integer>5</integer></dict></plist>");

			Assert.Equal(new Dictionary<string, string> { { "a", " x " }, { "b", "true" }, { "c", "false" }, { "d", "" }, { "g", "" }, { "h", "5" } }, plist);
			// A plist with no dict gives null, not an empty dictionary.
			Assert.Null(PlistSimpleReader.LoadPlist("<plist/>"));
		}
	}
}
