/*
 * Checks that values written through the remote prefs agent, the docs data manager and AndroidSave
 * all land in PlayerPrefs while no remote prefs service is available. It also checks that the
 * purchase key hash depends on the local hash settings. The second test loads its local config and
 * starts the plugin manager before hashing.
 */
using System;
using System.Collections.Generic;
using DataManagement;
using PluginAgents;
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
	public class SaveTests : PlatformTest
	{
		[Fact]
		public void PrefsAndSavesLandInPlayerPrefsWhileTheCloudIsUnavailable()
		{
			RemotePrefsAgent.SetInt("RunsCount", 3);
			RemotePrefsAgent.SetString("accelDefx", "0.5");
			new DocsDataManager().SaveData("Platform/Scores", new List<int> { 4, 8, 15 });
			// Resetting first leaves only the coins and car entries in the stored AndroidSave
			// value.
			AndroidSave.ResetAllValues();
			AndroidSave.SetInt("coins", 120);
			AndroidSave.SetString("car", "Truck");
			// Synchronize and Save flush pending writes, and Reload rereads PlayerPrefs, so the
			// assertions see persisted values rather than in-memory ones.
			AndroidSave.Synchronize();
			RemotePrefsAgent.Save();
			PlayerPrefs.Reload();

			Assert.False(RemotePrefsAgent.IsRemotePrefsAvailable());
			Assert.Equal(3, PlayerPrefs.GetInt("RunsCount"));
			Assert.Equal("0.5", RemotePrefsAgent.GetString("accelDefx", ""));
			// The list is stored as a Base64 string under its own path used as the key.
			string blob = PlayerPrefs.GetString("Platform/Scores");
			Assert.NotEmpty(Convert.FromBase64String(blob));
			Assert.Equal(new List<int> { 4, 8, 15 }, new DocsDataManager().LoadData<List<int>>("Platform/Scores"));
			// AndroidSave keeps its values together as one JSON object under the AndroidSave key;
			// MiniJSON reads integers as long, hence the comparison with 120L.
			Dictionary<string, object> save = MiniJSON.Json.Deserialize(PlayerPrefs.GetString("AndroidSave")) as Dictionary<string, object>;
			Assert.Equal(120L, Convert.ToInt64(save["coins"]));
			Assert.Equal("Truck", save["car"]);
			Assert.Equal(120, AndroidSave.GetInt("coins", 0));
			// Reading the string entry car as an int gives back the supplied default, 7.
			Assert.Equal(7, AndroidSave.GetInt("car", 7));
		}

		[Theory]
		[InlineData(null, "b86fc6b051f63d73de262d4c34e3a0a9")]
		[InlineData("USE_ID_FOR_VENDOR=FALSE,UPDATE_VERSION_BELOW_1_4=TRUE", "AAAAAAMAAwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=")]
		[InlineData("USE_ID_FOR_VENDOR=FALSE,USE_UDID_TO_HASH=TRUE", "3d5bdfc925b8ebb49772b32f272f1b08")]
		[InlineData("USE_ID_FOR_VENDOR=FALSE", "b86fc6b051f63d73de262d4c34e3a0a9")]
		[InlineData("AB=device-42", "a7d3d8dde1a94258da084d4cb74a9f3c")]
		[InlineData("USE_ID_FOR_VENDOR=TRUE", "b86fc6b051f63d73de262d4c34e3a0a9")]
		public void PurchaseKeyHashFollowsTheLocalHashSettings(string localParams, string expected)
		{
			// With null, no local config is loaded and the plugin manager is not started, so the
			// hash runs with its default settings.
			if (localParams != null)
			{
				// Each KEY=VALUE pair becomes two items after the xml_url pair, giving a flat key,
				// value array; for example AB=device-42 adds AB and device-42.
				List<string> config = new List<string> { "xml_url", "http://127.0.0.1:9/none.xml" };
				foreach (string pair in localParams.Split(','))
					config.AddRange(pair.Split('='));
				LocalConfig(config.ToArray());
				Assert.True(StartPluginManager());
			}

			Assert.Equal(expected, FastHash.GenerateFastUniqueHash("AB"));
		}
	}
}
