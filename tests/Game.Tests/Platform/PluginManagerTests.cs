/*
 * Checks how the plugin manager starts from its local plist config and from the remote XML config
 * served by the local test server. This covers campaigns named by the main config, the in-app lock
 * rules and which manager class is created. Each test fills Files and the local config before
 * StartPluginManager so the download finds them. Dispose resets the memory size that one test
 * lowers.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
	public class PluginManagerTests : PlatformTest
	{
		[Fact]
		public void BootReadsLocalAndRemoteConfigFromTheConfigServer()
		{
			StartConfigServer();
			Files["configs/android_config.xml"] = Config(
				"LOCK_INAPPS", "FALSE",
				"GAME_MODE_BUTTONS_ORDER", "3;1;2",
				"MORE_TIME_IAP_INCREASE", "0.75",
				"PM_LOCAL_NOTIFICATIONS_COUNT", "1",
				"PM_LOCAL_NOTIFICATION_BODY_1", "Your car is waiting",
				"PM_LOCAL_NOTIFICATION_FIREDATE_1", "24",
				"PM_LOCAL_NOTIFICATION_DAYS_1", "mon;fri");
			// PM_LOG_LEVEL exists only locally, so GetParameter finds it while GetRemoteParameter
			// returns an empty string.
			LocalConfig("xml_url", BaseUrl + "configs/android_config.xml", "PM_LOG_LEVEL", "2");

			Assert.True(StartPluginManager());

			Assert.IsType<AndroidPluginManager>(PluginManager.Instance);
			Assert.Equal("FALSE", PluginManager.GetRemoteParameter("LOCK_INAPPS"));
			Assert.Equal("2", PluginManager.GetParameter("PM_LOG_LEVEL"));
			Assert.Equal("", PluginManager.GetRemoteParameter("PM_LOG_LEVEL"));
			// "3;1;2" splits into three ints, 0.75 replaces the 0.5 default, and a missing key
			// returns its default of 7.
			Assert.Equal(new[] { 3, 1, 2 }, PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.GAME_MODE_BUTTONS_ORDER));
			Assert.Equal(0.75f, PluginManagerUtil.GetRemoteParameterFloat(RemoteParamName.MORE_TIME_IAP_INCREASE, 0.5f));
			Assert.Equal(7, PluginManagerUtil.GetRemoteParameterInt("MISSING", 7));
			Assert.False(PluginManager.isAmazonBuild());
			// Reaching the server sets HAVE_XML_FROM_SERVER, and the notification keys are copied
			// into PlayerPrefs, with FIREDATE stored as a float.
			Assert.Equal(1, PlayerPrefs.GetInt("HAVE_XML_FROM_SERVER"));
			Assert.Equal("Your car is waiting", PlayerPrefs.GetString("PM_LOCAL_NOTIFICATION_BODY_1"));
			Assert.Equal("mon;fri", PlayerPrefs.GetString("PM_LOCAL_NOTIFICATION_DAYS_1"));
			Assert.Equal(24f, PlayerPrefs.GetFloat("PM_LOCAL_NOTIFICATION_FIREDATE_1"));
		}

		[Fact]
		public void UnreachableConfigServerLeavesTheLocalConfigOnly()
		{
			LocalConfig("AMAZON_BUILD", "TRUE");
			// The start config points at a URL the test expects to fail, so HAVE_XML_FROM_SERVER
			// stays 0 and only local keys such as AMAZON_BUILD apply. The test-only key must not
			// remain in PlayerPrefs.
			PlatformPluginManager.SetNewStartConfigForTest(true, "http://127.0.0.1:9/configs/missing.xml");

			Assert.True(StartPluginManager());

			Assert.Equal(0, PlayerPrefs.GetInt("HAVE_XML_FROM_SERVER", -1));
			Assert.Equal("", PluginManager.GetRemoteParameter("LOCK_INAPPS"));
			Assert.True(PluginManager.isAmazonBuild());
			Assert.False(PlayerPrefs.HasKey("PM_NEW_SINGLE_START_CNF_FOR_TEST"));
		}

		[Fact]
		public void CampaignNamedByTheMainConfigIsLoadedFromTheConfigFolder()
		{
			StartConfigServer();
			Files["main.xml"] = Config("ADS_CAMPAIGN", "campaign_b.xml", "LOCK_INAPPS", "TRUE");
			Files["configs/campaign_b.xml"] = Config("VIDEO_AD_CURRENCY_COUNT", "40");
			// ADS_CAMPAIGN names a file fetched from ftp_url, and its full URL is stored in
			// PMLoadedCampaign. Keys from both the main config and the campaign are readable.
			LocalConfig("xml_url", BaseUrl + "main.xml", "ftp_url", BaseUrl + "configs/");

			Assert.True(StartPluginManager());

			Assert.Equal(40, PluginManagerUtil.GetRemoteParameterInt("VIDEO_AD_CURRENCY_COUNT", 0));
			Assert.Equal("TRUE", PluginManager.GetRemoteParameter("LOCK_INAPPS"));
			Assert.Equal(BaseUrl + "configs/campaign_b.xml", PlayerPrefs.GetString("PMLoadedCampaign"));
		}

		[Fact]
		public void LowMemoryDeviceGetsTheCampaignOfItsMemoryTier()
		{
			// With 1024 MB of memory, the ADS_CAMP_MEMORY_1024 campaign must be chosen over the
			// 4096 one.
			SystemInfo.systemMemorySize = 1024;
			StartConfigServer();
			Files["main.xml"] = Config("ADS_CAMP_MEMORY_1024", "campaign_1gb.xml", "ADS_CAMP_MEMORY_4096", "campaign_4gb.xml");
			Files["configs/campaign_1gb.xml"] = Config("VIDEO_AD_CURRENCY_COUNT", "20");
			Files["configs/campaign_4gb.xml"] = Config("VIDEO_AD_CURRENCY_COUNT", "40");
			LocalConfig("xml_url", BaseUrl + "main.xml", "ftp_url", BaseUrl + "configs/");

			Assert.True(StartPluginManager());

			Assert.Equal(BaseUrl + "configs/campaign_1gb.xml", PlayerPrefs.GetString("PMLoadedCampaign"));
			Assert.Equal(20, PluginManagerUtil.GetRemoteParameterInt("VIDEO_AD_CURRENCY_COUNT", 0));
		}

		/// <summary>
		/// LOCK_INAPPS FALSE unlocks, while TRUE or a missing key locks, unless the item was paid
		/// for.
		/// </summary>
		[Theory]
		[InlineData("FALSE", false, false)]
		[InlineData("TRUE", false, true)]
		[InlineData("", false, true)]
		[InlineData("TRUE", true, false)]
		public void InappLockFollowsTheRemoteRuleAndThePurchase(string lockInapps, bool paid, bool locked)
		{
			StartConfigServer();
			Files["c.xml"] = lockInapps == "" ? Config() : Config("LOCK_INAPPS", lockInapps);
			LocalConfig("xml_url", BaseUrl + "c.xml");
			Assert.True(StartPluginManager());
			if (paid) Object.FindObjectOfType<AN_Billing>().MarkPaid("iap_more_time");

			Assert.Equal(locked, PluginManager.IsInappLock("iap_more_time"));
		}

		[Theory]
		[InlineData(false, false)]
		[InlineData(true, true)]
		public void OnlyTheEditorManagerGivesPurchasesForFree(bool editor, bool bought)
		{
			// isEditor decides which manager is created, and only the EditorPluginManager case
			// expects the purchase to count. An item never bought stays false in both cases.
			Application.isEditor = editor;
			LocalConfig("xml_url", "http://127.0.0.1:9/none.xml");
			StartPluginManager();

			PluginManager.InitInapps(new[] { "iap_unlock_all" });
			PluginManager.BuyInapp("iap_unlock_all", false);

			Assert.Equal(editor ? typeof(EditorPluginManager) : typeof(AndroidPluginManager), PluginManager.Instance.GetType());
			Assert.Equal(bought, PluginManager.IsInappBought("iap_unlock_all"));
			Assert.False(PluginManager.IsInappBought("iap_other"));
		}

		public override void Dispose()
		{
			// Puts back 4096 after the low memory test set 1024, so later tests see the larger
			// size.
			SystemInfo.systemMemorySize = 4096;
			base.Dispose();
		}
	}
}
