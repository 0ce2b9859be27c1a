/*
 * Provides the shared base for platform plugin managers. It loads a remote key/value
 * configuration, decides from it which ads campaign config to chain to next, and exposes the
 * merged result as remote parameters. Initialize counts launches in PlayerPrefs, subscribes to
 * XmlLoader's load and fail events, and then starts the first load. GetNewConfig receives each
 * loaded dictionary, pushes it onto a stack, and either loads a follow-up config by name or calls
 * AllConfigXmlsInterpretation. That method merges the stack into remoteParameters, applies the
 * values and marks the manager ready. A failed first load falls back to values stored in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelveTia;
using System;
using Polenter.Serialization;
using MiniJSON;
public abstract class PlatformPluginManager : MonoBehaviour, IPlatformPluginManager
{
	/// <summary>
	/// Set by Initialize, so the static GetLocalParameters can reach the live manager; it stays
	/// null until some subclass instance has run Initialize.
	/// </summary>
	private static PlatformPluginManager instance;
	/// <summary>
	/// Returns null, not an empty dictionary, when no manager has been initialized yet, so callers
	/// must check the result.
	/// </summary>
	public static Dictionary<string, string> GetLocalParameters()
	{
		if (instance != null)
			return instance.localParameters;
		return null;
	}
	
	/// <summary>
	/// Uses local time (DateTime.Now); InitXmlConfig resets it each time a config load starts.
	/// </summary>
	protected DateTime lastConfigRefresh = DateTime.Now;
			
	protected DateTime lastAppInstalledRefresh = DateTime.Now;
	
	/// <summary>
	/// Seconds value that SetMainParameters overwrites from PM_CONFIG_REFRESH_DELAY; if that value
	/// is present but does not parse, it goes back to 10.
	/// </summary>
	protected float configRefreshDelay = 10.0f;
	
	/// <summary>
	/// Merged remote configuration. It is null until LoadPublicConfig or UpdateConfiguration first
	/// creates it, and AllConfigXmlsInterpretation clears it before each full rebuild.
	/// </summary>
	protected Dictionary<string, string> remoteParameters;
	
	public Dictionary<string, string> RemoteParameters { get{ return remoteParameters; } }

	public static string XmlUrl { get{ return xmlUrl; } }

	public Dictionary<string, string> LocalParameters { get{ return localParameters; } }

	public string[] BlockedProviders;

	protected float lastTimeOfShowingAd = -1000.0f;
	
	protected bool tryToShowFirstAd = true;
	
	protected bool firstSession = true;
	
	/// <summary>
	/// SetMainParameters overwrites this from PM_II_LAUNCH_DELAY, parsed as an int; an unparsable
	/// value leaves the previous value in place.
	/// </summary>
	protected float timeOfLaunch = 30f;

	/// <summary>
	/// Fallback config built once by TryGetLoaclXml and then reused on every later failed first
	/// load.
	/// </summary>
	protected Dictionary<string, string> localXML;

	protected Dictionary<string, string> localParameters;

	protected string appstoreLang;

    protected string androidLang;

	/// <summary>
	/// Static, so every manager instance shares it; InitXmlConfig can replace it with the test
	/// overrides stored in PlayerPrefs before loading.
	/// </summary>
	protected static string xmlUrl = string.Empty;

    protected bool isCachedAd;

	protected int failCounter;

	protected int failBannerCounter;

	protected string appId = string.Empty;

	protected float xmlUpdateIntervalHours = 2f;

	protected string actualVersion = "0.0";

	/// <summary>
	/// Two zero parts to start with, so CompareVersion treats this as version 0.0 until it is
	/// filled.
	/// </summary>
	protected int[] actualVersionParts = new int[2];

	protected float autoCacheDelay = 1.5f;

	protected string actualVersionOnAppstore = "0.0";

	/// <summary>
	/// Filled only from the root config of a load chain (when xmlConfigs.Count is 1), so campaign
	/// configs loaded later cannot change the store version.
	/// </summary>
	protected int[] actualVersionOnAppstoreParts = new int[2];

	/// <summary>
	/// Falls back to 30 when PM_BACKGROUND_AD_DELAY is present but not a valid float.
	/// </summary>
	protected float pmBackgroundDelayAd = 30f;

	/// <summary>
	/// Starts at 10, but falls back to 60, not 10, when PM_CP_REFRESH_DELAY is present and
	/// unparsable.
	/// </summary>
	protected float CPRefreshTime = 10.0f;

	protected float backgroundRateTime = 1.0f;

	protected bool isInitialized;

	protected bool isXMLReaded;

	protected bool readingXML;

	protected bool moreGamesShowed;

	protected bool buyingInAppInProgress;

	protected bool gameCenterDisplayed;

	protected bool etceteraDisplayed;

	protected DateTime readingConfigTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);

	protected DateTime backgroundBeginTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Both flags must be set: IsInitialized sets one and IsXMLReaded sets the other, in either
	/// order.
	/// </summary>
	public bool IsPluginManagerReady { get { return isXMLReaded && isInitialized; } }

	public bool IsFirstSession { get { return firstSession; } }

    /// <summary>
    /// The icon is hidden only when HIDE_GAMECENTER_ICON equals TRUE in any letter case; an empty
    /// or other value keeps it visible.
    /// </summary>
    public virtual bool displayGameCenterIcon{ get{ return (PluginManager.GetRemoteParameter(@"HIDE_GAMECENTER_ICON").ToUpper() == "TRUE") ? false : true; } }

    private int backdoorSemafor = 0;

    protected bool blockAllAds = false;

    protected bool inGameplay = false;

	private float tryRTATime;

	private bool waitForRTA;

	private string variantBeforeConsent = string.Empty;

	protected string dailyBonusMessage;

	protected DateTime dailyBonusData;

	protected bool firstFirstLaunch;

	protected bool isPMReady;

	protected bool isLandscape;

	protected float delayBetweenAds;

	protected float delayBeforeFirstAdInFirstSession;

	protected bool noAdsInFirstSession;

	protected float delayBeforeFirstAd;

	protected float sessionTime;

	protected float sessionStartTime;

	protected DateTime timeOfChangeVersion;

	protected string updateString;

	protected bool doubleAdsOn;

	private bool consentReady;

	public abstract void ShowLeaderboard(string leaderboardId, LeaderboardTimeScope timeScope);

	public abstract void ReportScore(int score, string leaderboardId);

	public abstract string GetGameCenterPlayerName();

	public abstract void InitInapps(string[] keys);

	public abstract void BuyInapp(string key);

	public abstract bool IsInappBought(string key);

	public abstract void DisplayAppInStore(string appId);

	public abstract void DisplayAppInStore(string appId, string campaignId, string affiliateId);

	public abstract void ShowPopup(string title, string message, string[] buttons);

	public abstract void ShowPrompt(string title, string message, string[] placeHolders, bool autocomplete);

	public abstract void ShowUpdatePopup();

	public abstract bool ShowMailComposer(string toAddress, string subject, string text, bool isHTML);

	public abstract bool ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML);

	public abstract string GetInappPrice(string key, bool getFormattedPrice, out string priceSymbol);

	public abstract string GetAppLink();

	public abstract bool IsSocialGamingSignedIn();

	public abstract void BlockBackFromBackground();

    /// <summary>
    /// Order matters here. The instance is set first so static lookups work, and the XmlLoader
    /// events are subscribed before InitXmlConfig starts the load, so the result reaches
    /// GetNewConfig or ConfigXmlReadFail.
    /// </summary>
    public virtual void Initialize()
    {
        instance = this;

        //Increment starts and first session information 
        PlayerPrefs.SetInt(@"PM_NUMBER_OF_STARTS", PlayerPrefs.GetInt(@"PM_NUMBER_OF_STARTS", 0) + 1);

        // Reset each run so PMLoadedCampaign only holds a campaign URL recorded by LoadXmlWithName
        // during this run.
        PlayerPrefs.SetString(@"PMLoadedCampaign", string.Empty);

        appstoreLang = string.Empty;
		androidLang = string.Empty;
		
		// Parented under this manager, so the container is destroyed together with it.
		GameObject pluginContainer = new GameObject(@"PluginContainer");

		pluginContainer.transform.parent = transform;

		pluginContainer.transform.parent = transform;

		// Set-once flag: firstFirstLaunch is true only when the key has never been written in this
		// PlayerPrefs store.
		if (PlayerPrefs.GetInt(@"PM_FIRST_FIRST", 0) == 0){
			PlayerPrefs.SetInt (@"PM_FIRST_FIRST", 1);
			firstFirstLaunch = true;
		} else {
			firstFirstLaunch = false;
		}

		// Same set-once pattern under a separate key, so firstSession can be reset independently
		// by clearing only PM_FIRST_SESSION.
		if (PlayerPrefs.GetInt(@"PM_FIRST_SESSION", 0) == 0){
			PlayerPrefs.SetInt (@"PM_FIRST_SESSION", 1);
			firstSession = true;
		} else {
			firstSession = false;
		}

		// realtimeSinceStartup ignores Time.timeScale, so pausing the game does not distort
		// session length.
		sessionStartTime = Time.realtimeSinceStartup;

		sessionTime = PlayerPrefs.GetFloat (@"PM_SESSION_TIME", 0);

        pluginContainer.transform.parent = transform;
		XmlLoader.instance.XmlLoadEvent += GetNewConfig;

		XmlLoader.instance.XmlLoadFailEvent += ConfigXmlReadFail;

		InitXmlConfig ();

		PrepareTesterGUI();
	}

	private void WaitForFirstConsent()
	{
	}

	/// <summary>
	/// Uppercases the input first, so "deu" and "DEU" both give "DE". Any code not in the list,
	/// including an empty string, falls through to "US". A null argument throws on ToUpper.
	/// </summary>
	private string ConvertISO3ToISO2(string iso3){
		iso3 = iso3.ToUpper();
		if (iso3 == @"AFG"){
			return @"AF";
		}
		if (iso3 == @"ALB"){
			return @"AL";
		}
		if (iso3 == @"ARE"){
			return @"AE";
		}
		if (iso3 == @"ARG"){
			return @"AR";
		}
		if (iso3 == @"ARM"){
			return @"AM";
		}
		if (iso3 == @"AUS"){
			return @"AU";
		}
		if (iso3 == @"AUT"){
			return @"AT";
		}
		if (iso3 == @"AZE"){
			return @"AZ";
		}
		if (iso3 == @"BEL"){
			return @"BE";
		}
		if (iso3 == @"BGD"){
			return @"BD";
		}
		if (iso3 == @"BGR"){
			return @"BG";
		}
		if (iso3 == @"BHR"){
			return @"BH";
		}
		if (iso3 == @"BIH"){
			return @"BA";
		}
		if (iso3 == @"BLR"){
			return @"BY";
		}
		if (iso3 == @"BLZ"){
			return @"BZ";
		}
		if (iso3 == @"BOL"){
			return @"BO";
		}
		if (iso3 == @"BRA"){
			return @"BR";
		}
		if (iso3 == @"BRN"){
			return @"BN";
		}
		if (iso3 == @"CAN"){
			return @"CA";
		}
		if (iso3 == @"CHE"){
			return @"CH";
		}
		if (iso3 == @"CHL"){
			return @"CL";
		}
		if (iso3 == @"CHN"){
			return @"CN";
		}
		if (iso3 == @"COL"){
			return @"CO";
		}
		if (iso3 == @"CRI"){
			return @"CR";
		}
		if (iso3 == @"CZE"){
			return @"CZ";
		}
		if (iso3 == @"DEU"){
			return @"DE";
		}
		if (iso3 == @"DNK"){
			return @"DK";
		}
		if (iso3 == @"DOM"){
			return @"DO";
		}
		if (iso3 == @"DZA"){
			return @"DZ";
		}
		if (iso3 == @"ECU"){
			return @"EC";
		}
		if (iso3 == @"EGY"){
			return @"EG";
		}
		if (iso3 == @"ESP"){
			return @"ES";
		}
		if (iso3 == @"EST"){
			return @"EE";
		}
		if (iso3 == @"ETH"){
			return @"ET";
		}
		if (iso3 == @"FIN"){
			return @"FI";
		}
		if (iso3 == @"FRA"){
			return @"FR";
		}
		if (iso3 == @"FRO"){
			return @"FO";
		}
		if (iso3 == @"GBR"){
			return @"GB";
		}
		if (iso3 == @"GEO"){
			return @"GE";
		}
		if (iso3 == @"GRC"){
			return @"GR";
		}
		if (iso3 == @"GRL"){
			return @"GL";
		}
		if (iso3 == @"GTM"){
			return @"GT";
		}
		if (iso3 == @"HKG"){
			return @"HK";
		}
		if (iso3 == @"HND"){
			return @"HN";
		}
		if (iso3 == @"HRV"){
			return @"HR";
		}
		if (iso3 == @"HUN"){
			return @"HU";
		}
		if (iso3 == @"IDN"){
			return @"ID";
		}
		if (iso3 == @"IND"){
			return @"IN";
		}
		if (iso3 == @"IRL"){
			return @"IE";
		}
		if (iso3 == @"IRN"){
			return @"IR";
		}
		if (iso3 == @"IRQ"){
			return @"IQ";
		}
		if (iso3 == @"ISL"){
			return @"IS";
		}
		if (iso3 == @"ISR"){
			return @"IL";
		}
		if (iso3 == @"ITA"){
			return @"IT";
		}
		if (iso3 == @"JAM"){
			return @"JM";
		}
		if (iso3 == @"JOR"){
			return @"JO";
		}
		if (iso3 == @"JPN"){
			return @"JP";
		}
		if (iso3 == @"KAZ"){
			return @"KZ";
		}
		if (iso3 == @"KEN"){
			return @"KE";
		}
		if (iso3 == @"KGZ"){
			return @"KG";
		}
		if (iso3 == @"KHM"){
			return @"KH";
		}
		if (iso3 == @"KOR"){
			return @"KR";
		}
		if (iso3 == @"KWT"){
			return @"KW";
		}
		if (iso3 == @"LAO"){
			return @"LA";
		}
		if (iso3 == @"LBN"){
			return @"LB";
		}
		if (iso3 == @"LBY"){
			return @"LY";
		}
		if (iso3 == @"LIE"){
			return @"LI";
		}
		if (iso3 == @"LKA"){
			return @"LK";
		}
		if (iso3 == @"LTU"){
			return @"LT";
		}
		if (iso3 == @"LUX"){
			return @"LU";
		}
		if (iso3 == @"LVA"){
			return @"LV";
		}
		if (iso3 == @"MAC"){
			return @"MO";
		}
		if (iso3 == @"MAR"){
			return @"MA";
		}
		if (iso3 == @"MCO"){
			return @"MC";
		}
		if (iso3 == @"MDV"){
			return @"MV";
		}
		if (iso3 == @"MEX"){
			return @"MX";
		}
		if (iso3 == @"MKD"){
			return @"MK";
		}
		if (iso3 == @"MLT"){
			return @"MT";
		}
		if (iso3 == @"MNE"){
			return @"ME";
		}
		if (iso3 == @"MNG"){
			return @"MN";
		}
		if (iso3 == @"MYS"){
			return @"MY";
		}
		if (iso3 == @"NGA"){
			return @"NG";
		}
		if (iso3 == @"NIC"){
			return @"NI";
		}
		if (iso3 == @"NLD"){
			return @"NL";
		}
		if (iso3 == @"NOR"){
			return @"NO";
		}
		if (iso3 == @"NPL"){
			return @"NP";
		}
		if (iso3 == @"NZL"){
			return @"NZ";
		}
		if (iso3 == @"OMN"){
			return @"OM";
		}
		if (iso3 == @"PAK"){
			return @"PK";
		}
		if (iso3 == @"PAN"){
			return @"PA";
		}
		if (iso3 == @"PER"){
			return @"PE";
		}
		if (iso3 == @"PHL"){
			return @"PH";
		}
		if (iso3 == @"POL"){
			return @"PL";
		}
		if (iso3 == @"PRI"){
			return @"PR";
		}
		if (iso3 == @"PRT"){
			return @"PT";
		}
		if (iso3 == @"PRY"){
			return @"PY";
		}
		if (iso3 == @"QAT"){
			return @"QA";
		}
		if (iso3 == @"ROU"){
			return @"RO";
		}
		if (iso3 == @"RUS"){
			return @"RU";
		}
		if (iso3 == @"RWA"){
			return @"RW";
		}
		if (iso3 == @"SAU"){
			return @"SA";
		}
		if (iso3 == @"SCG"){
			return @"CS";
		}
		if (iso3 == @"SEN"){
			return @"SN";
		}
		if (iso3 == @"SGP"){
			return @"SG";
		}
		if (iso3 == @"SLV"){
			return @"SV";
		}
		if (iso3 == @"SRB"){
			return @"RS";
		}
		if (iso3 == @"SVK"){
			return @"SK";
		}
		if (iso3 == @"SVN"){
			return @"SI";
		}
		if (iso3 == @"SWE"){
			return @"SE";
		}
		if (iso3 == @"SYR"){
			return @"SY";
		}
		if (iso3 == @"TAJ"){
			return @"TJ";
		}
		if (iso3 == @"THA"){
			return @"TH";
		}
		if (iso3 == @"TKM"){
			return @"TM";
		}
		if (iso3 == @"TTO"){
			return @"TT";
		}
		if (iso3 == @"TUN"){
			return @"TN";
		}
		if (iso3 == @"TUR"){
			return @"TR";
		}
		if (iso3 == @"TWN"){
			return @"TW";
		}
		if (iso3 == @"UKR"){
			return @"UA";
		}
		if (iso3 == @"URY"){
			return @"UY";
		}
		if (iso3 == @"USA"){
			return @"US";
		}
		if (iso3 == @"UZB"){
			return @"UZ";
		}
		if (iso3 == @"VEN"){
			return @"VE";
		}
		if (iso3 == @"VNM"){
			return @"VN";
		}
		if (iso3 == @"YEM"){
			return @"YE";
		}
		if (iso3 == @"ZAF"){
			return @"ZA";
		}
		if (iso3 == @"ZWE"){
			return @"ZW";
		}
		return @"US";
	}

	/// <summary>
	/// Matches exact, case-sensitive language names such as "German" and returns a two-letter code
	/// ("de"). "Unknown" and any unlisted or differently cased name return "en".
	/// </summary>
	private string ConvertCountryToISOCode(string languageName){
		if (languageName == @"Afrikaans"){
			return @"af";
		}
		if (languageName == @"Arabic"){
			return @"ar";
		}
		if (languageName == @"Basque"){
			return @"eu";
		}
		if (languageName == @"Belarusian"){
			return @"en";
		}
		if (languageName == @"Bulgarian"){
			return @"bg";
		}
		if (languageName == @"Catalan"){
			return @"ca";
		}
		if (languageName == @"Chinese"){
			return @"zh";
		}
		if (languageName == @"Czech"){
			return @"cs";
		}
		if (languageName == @"Danish"){
			return @"da";
		}
		if (languageName == @"Dutch"){
			return @"nl";
		}
		if (languageName == @"English"){
			return @"en";
		}
		if (languageName == @"Estonian"){
			return @"et";
		}
		if (languageName == @"Faroese"){
			return @"fo";
		}
		if (languageName == @"Finnish"){
			return @"fi";
		}
		if (languageName == @"French"){
			return @"fr";
		}
		if (languageName == @"German"){
			return @"de";
		}
		if (languageName == @"Greek"){
			return @"el";
		}
		if (languageName == @"Hebrew"){
			return @"he";
		}
		if (languageName == @"Icelandic"){
			return @"is";
		}
		if (languageName == @"Indonesian"){
			return @"id";
		}
		if (languageName == @"Italian"){
			return @"it";
		}
		if (languageName == @"Japanese"){
			return @"ja";
		}
		if (languageName == @"Korean"){
			return @"ko";
		}
		if (languageName == @"Latvian"){
			return @"lv";
		}
		if (languageName == @"Lithuanian"){
			return @"lt";
		}
		if (languageName == @"Norwegian"){
			return @"no";
		}
		if (languageName == @"Polish"){
			return @"pl";
		}
		if (languageName == @"Portuguese"){
			return @"pt";
		}
		if (languageName == @"Romanian"){
			return @"ro";
		}
		if (languageName == @"Russian"){
			return @"ru";
		}
		if (languageName == @"SerboCroatian"){
			return @"sh";
		}
		if (languageName == @"Slovak"){
			return @"sk";
		}
		if (languageName == @"Slovenian"){
			return @"sl";
		}
		if (languageName == @"Spanish"){
			return @"es";
		}
		if (languageName == @"Swedish"){
			return @"sv";
		}
		if (languageName == @"Thai"){
			return @"th";
		}
		if (languageName == @"Turkish"){
			return @"tr";
		}
		if (languageName == @"Ukrainian"){
			return @"uk";
		}
		if (languageName == @"Vietnamese"){
			return @"vi";
		}
		if (languageName == @"Unknown"){
			return @"en";
		}
        if (languageName == @"Hungarian") {
            return @"hu";
        }
        return @"en";
	}
		
	/// <summary>
	/// Always leaves isInitialized true; the manager counts as ready only once IsXMLReaded has also
	/// run.
	/// </summary>
	public void IsInitialized()
	{
		if (isXMLReaded && !isInitialized)
		{
			isInitialized = true;
		}

		isInitialized = true;
	}

	/// <summary>
	/// Always marks the config as read and clears readingXML, which lets RefreshConfig start a new
	/// load again.
	/// </summary>
	public void IsXMLReaded()
	{
		if (!isXMLReaded && isInitialized)
		{
			isXMLReaded = true;
			readingXML = false;
		}

		isXMLReaded = true;
		readingXML = false;
	}

	public virtual void UnlockAllAds() {
		blockAllAds = false;
	}

	/// <summary>
	/// The extra arguments are dropped, so subclasses that care about type or offer must override
	/// this.
	/// </summary>
	public virtual void BuyInapp(string key, string type, string offerName) {
		BuyInapp (key);
	}

	public virtual void BuyInapp(string key, bool isConsumable) {
		BuyInapp (key);
	}

	public virtual bool IsInappInited(string key) {
		return true;
	}

	/// <summary>
	/// A purchase counts as real only when IsInappBought is true and the hashed FAKE_BOUGHT_INAPP_
	/// flag for the key is not 1. DisableInappUnlocking writes 0 to that same hashed key.
	/// </summary>
	public virtual bool InappBoughtForRealMoney(string key) {
		if (IsInappBought (key)) {
			if (PlayerPrefs.GetInt (FastHash.GenerateFastUniqueHash (@"FAKE_BOUGHT_INAPP_" + key), 0) == 1) {
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// When the running version is newer than the store version, the remote LOCK_INAPPS switch is
	/// ignored. For example, {1,3} against {1,2} compares as 1, so the result depends only on the
	/// purchase. Otherwise LOCK_INAPPS=FALSE (any case) unlocks everything.
	/// </summary>
	public virtual bool IsInappLock(string key) {
		
		if(CompareVersion(actualVersionParts, actualVersionOnAppstoreParts) > 0)
			return !IsInappBought(key);

		if(PluginManager.GetRemoteParameter("LOCK_INAPPS").ToUpper() == "FALSE") 
			return false;

		return !IsInappBought(key);
	}

	public virtual void DisplayAppInStore(string appId, string banner){
		DisplayAppInStore(appId);
	}
	
	public virtual void OpenWebView(string url)
	{
		Application.OpenURL(url);
	}

	public virtual void DisplayAppReviewPage(string appId)
	{
		DisplayAppInStore(appId);
	}
	
	public virtual void RequestReview() {
	}
	
	public virtual bool ShowMailComposer(string toAddress, string subject, string text, string imageUrl){
		return false;
	}

	public virtual bool ShowSMSComposer(string body){
		return false;
	}

	public virtual bool ShowSMSComposer(string[] recipients, string body){
		return false;
	}

	public virtual bool IsSMSAvailable(){
		return false;
	}

	public virtual bool IsEmailAvaileable(){
		return false;
	}

	public virtual string GetInappCurrencyCode(string key){
		return @"USD";
	}

	public virtual string GetInappPriceWithoutSpecialCharacters(string key){
		return @"0";
	}
	
	/// <summary>
	/// Skipped while a load is in progress; readingXML is set by InitXmlConfig and cleared only by
	/// IsXMLReaded.
	/// </summary>
	public virtual void RefreshConfig()
	{
		if (!readingXML)
		{
			InitXmlConfig();
		}
	}

	/// <summary>
	/// Loads the given URL directly, bypassing the test-override keys the parameterless overload
	/// reads.
	/// </summary>
	public virtual void RefreshConfig(string configUrl){
		if (!readingXML)
		{
			InitXmlConfig(configUrl);
		}
	}

	public virtual void DisableInappUnlocking(string key){
		PlayerPrefs.SetInt (FastHash.GenerateFastUniqueHash ("FAKE_BOUGHT_INAPP_" + key), 0);
	}

	public virtual void CheckThatAppsAreInstalled(string[] appIds){

	}

	public virtual bool AppIsInstalled(string appId){
		return false;
	}

	public virtual void ShowVideoForCoin(string variant, bool ignoreBlockAllAds){
	}

	/// <summary>
	/// Needs the manager to be ready. Unlike most flags here, PM_RATE_ME_DISABLE is compared
	/// case-sensitively, so "true" does not disable the prompt.
	/// </summary>
	public virtual bool CanShowRateThisApp(){
		if (!PluginManager.IsPluginManagerReady)
		{
			return false;
		}
		if(PluginManager.GetRemoteParameter("PM_RATE_ME_DISABLE") == "TRUE")
		{
			return false;
		}

		return true;
	}

	public virtual void CloseRateThisApp()
	{
	}

	IEnumerator WaitBeforeRate(){
		
		yield return new WaitForEndOfFrame();
		
	}
	
	IEnumerator WaitBeforeEnableTouchesInRate(){
		
		yield return new WaitForEndOfFrame();
		
	}

	/// <summary>
	/// Persistent flag in PlayerPrefs; nothing in this class clears it.
	/// </summary>
	public virtual void BlockAdsAfterBuyingInapp(){
		PlayerPrefs.SetInt (@"PM_BLOCK_ADS_AFTER_INAPP", 1);
	}

	public virtual void ScheduleGameNotification(string message, DateTime fireDate, IDictionary parameters)
	{
		if (Application.platform == RuntimePlatform.Android && PluginManager.GetParameter("PM_DIRECT_NOTIFICATIONS").ToUpper() == "TRUE")
		{
			// fireDate is subtracted from local DateTime.Now, so it must be given in local time to
			// get the right delay.
			double secondsBeforeFire = (fireDate - DateTime.Now).TotalSeconds;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer && PluginManager.GetParameter("PM_DIRECT_NOTIFICATIONS").ToUpper() == "TRUE")
		{
		}
	}

	public virtual void ClearNotificationForDailyBonus(){
		dailyBonusMessage = null;
	}

	public virtual void ClearGameNotifications(){

		if (Application.platform == RuntimePlatform.Android && PluginManager.GetParameter("PM_DIRECT_NOTIFICATIONS").ToUpper() == "TRUE")
		{
		}
	}

	void ClearGameConfigNotificaitons ()
	{

	}

	/// <summary>
	/// Goes through Unity's JNI bridge to the current activity's NotificationManager and cancels
	/// every notification the app has posted, so it works only in an Android player.
	/// </summary>
	public virtual void ClearReceivedLocalNotifications(){
		AndroidJavaClass contextClass = new AndroidJavaClass( "android.content.Context" );
		string notificationService = contextClass.GetStatic<string>("NOTIFICATION_SERVICE");
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject notificationManager = currentActivity.Call<AndroidJavaObject>("getSystemService",notificationService);
		notificationManager.Call("cancelAll");
	}

	/// <summary>
	/// Initialize sets androidLang to an empty string, so this returns empty until a subclass
	/// assigns it.
	/// </summary>
	public virtual string GetDeviceLocalization()
	{
		return androidLang;
	}

	/// <summary>
	/// Returns false only when the running version is strictly older. Parts compare as numbers, so
	/// {1,2} against {1,10} gives -1 and returns false.
	/// </summary>
	public virtual bool DoIHaveNewestVersion()
	{
		if (CompareVersion(actualVersionParts, actualVersionOnAppstoreParts) < 0)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// The onlyOnce key is deleted by the next InitXmlConfig, so it affects one start. The other
	/// key persists until CancelNewStartConfigForTest.
	/// </summary>
	public static void SetNewStartConfigForTest(bool onlyOnce, string configName){
		if (onlyOnce){
			PlayerPrefs.SetString(@"PM_NEW_SINGLE_START_CNF_FOR_TEST", configName);
		}
		else {
			PlayerPrefs.SetString(@"PM_NEW_START_CNF_FOR_TEST", configName);
		}
	}

	public static void CancelNewStartConfigForTest(){
		PlayerPrefs.DeleteKey(@"PM_NEW_START_CNF_FOR_TEST");
		PlayerPrefs.DeleteKey(@"PM_NEW_SINGLE_START_CNF_FOR_TEST");
	}

	private void QuitAppWhenMissingPlistKey(string missingKey){
		if (PluginManager.GetRemoteParameter("PM_FORCE_QUIT_ON") != "FALSE")
		{
		}
	}

	/// <summary>
	/// Quits whatever button value arrives.
	/// </summary>
	private void HandlePopupButtonClickEvent(string value){
		Application.Quit ();
	}

	/// <summary>
	/// Waits 1.5 seconds of real time, polling once per frame, so Time.timeScale does not stretch
	/// the wait.
	/// </summary>
	private IEnumerator WaitBeforeProviderIsInitialized(int activityId){
		
		float startTime = Time.realtimeSinceStartup;
		
		float timeToBeInitialized = 1.5f;
		
		while (Time.realtimeSinceStartup - startTime < timeToBeInitialized){
			
			yield return new WaitForEndOfFrame();
			
		}
	}

	/// <summary>
	/// Same 1.5-second real-time wait as above, also independent of timeScale.
	/// </summary>
	private IEnumerator WaitBeforeActivityIsEnd(int activityId){
		
		float startTime = Time.realtimeSinceStartup;
		
		float timeToEnd = 1.5f;
		
		while (Time.realtimeSinceStartup - startTime < timeToEnd){
			
			yield return new WaitForEndOfFrame();
		}
	}

	protected void HideBannerIfShowed(){
	}

	protected void InitCrossPromoMechanism(){
	}
	
	private void OnRateThisAppSuccessWithMail(int stars, string mail){
		string mailToFeedback = PluginManager.GetRemoteParameter(@"PM_MAIL_FOR_FEEDBACK");
		
		if (mailToFeedback != string.Empty)
		{
		}
	}

	/// <summary>
	/// The backup server is allowed unless the local parameter disable_backup_xml equals TRUE in
	/// any case.
	/// </summary>
	protected bool CanUseBackupXmlServer(){
		if (PluginManager.GetLocalParameter (@"disable_backup_xml").ToUpper() == "TRUE")
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Uses the built-in mirror when backup_ftp_url is empty, trims whitespace, and guarantees a
	/// trailing slash. For example, " host/path " becomes "host/path/", so names can be appended
	/// directly.
	/// </summary>
	protected string GetBackupXmlServer(){
		string path = PluginManager.GetLocalParameter (@"backup_ftp_url");
		if (string.IsNullOrEmpty (path)){
			path = @"http://config-mirror.example/backups/";
		}
		path = path.Trim();
		if (path[path.Length - 1] != @"/"[0]){
			path = path + @"/";
		}
		return path;
	}

	/// <summary>
	/// background_sequence from the local config replaces the default FROM_BACKGROUND tag. The
	/// delayed step is skipped when a background rate prompt is allowed. It also runs only while
	/// PM_BACKGROUND_AD_ACTIVE is 1, which is the default when the key is absent.
	/// </summary>
	protected void HandleBackFromBackground(){
		string param = @"FROM_BACKGROUND";
		if (PluginManager.GetLocalParameter (@"background_sequence") != string.Empty){
			param = PluginManager.GetLocalParameter(@"background_sequence");
		}
		if (CanShowRateThisApp() && PluginManager.GetRemoteParameter(@"PM_ENABLE_BCKG_RATE") == "TRUE"){
		}
		else {
			if (PlayerPrefs.GetInt(@"PM_BACKGROUND_AD_ACTIVE", 1) == 1){
				StartCoroutine(DelayInv(param, 1f));
			}
		}
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so a paused game (timeScale 0) holds this coroutine.
	/// </summary>
	IEnumerator DelayInv(string param, float delayTime){
		
		yield return new WaitForSeconds(delayTime);
	}

	/// <summary>
	/// Rules are separated by ';', and each rule is split on '-'. Only rules that give exactly two
	/// pieces are processed further, and their second piece is split on commas into a device list;
	/// for example, "A-x,y" yields provider "A" and devices "x" and "y".
	/// </summary>
	private void ExcludeProviderByDevice(){
		if (string.IsNullOrEmpty(PluginManager.GetRemoteParameter(@"PM_EXCLUDE_PROVIDER_BY_DEVICE"))) {
			return;
		}
		string[] rules = PluginManager.GetRemoteParameter (@"PM_EXCLUDE_PROVIDER_BY_DEVICE").SplitWithoutEmpty(';');
		for (int providersIndex = 0; providersIndex != rules.Length; ++providersIndex) {
			string[] items = rules[providersIndex].SplitWithoutEmpty('-');
			if (items.Length != 2) {
				continue;
			}
			string[] deviceList = items[1].Split(@",");
			for (int deviceIndex = 0; deviceIndex != deviceList.Length; ++deviceIndex) {
			}
		}
	}

	private void ExcludeProviders(){
		if(!string.IsNullOrEmpty(PluginManager.GetRemoteParameter("PM_EXCLUDE_PROVIDERS"))) {
			
			string [] rules = PluginManager.GetRemoteParameter("PM_EXCLUDE_PROVIDERS").SplitWithoutEmpty(';');
			
			for(int rule = 0; rule != rules.Length; ++rule) {
				
			}
		}
	}

	/// <summary>
	/// Uses plain Split(';'), so a trailing semicolon produces an empty entry, which the
	/// empty-string checks skip.
	/// </summary>
	protected void UnlockInapps(){
		if (PluginManager.GetRemoteParameter (@"PM_FREE_INAPPS") != string.Empty) {
			string[] freeInapps = PluginManager.GetRemoteParameter (@"PM_FREE_INAPPS").Split(';');
			for (int currentInappIndex = 0; currentInappIndex != freeInapps.Length; ++currentInappIndex) {
				if(string.IsNullOrEmpty(freeInapps[currentInappIndex])){
					continue;
				}
			}
		}

		// For each listed key whose hashed FREE_INAPP_ flag is 1, the flag is reset to 0 and the
		// fake-bought flag is cleared. As a result, InappBoughtForRealMoney treats any recorded
		// purchase of that key as real again.
		if (PluginManager.GetRemoteParameter (@"PM_DISABLE_FREE_INAPPS") != string.Empty) {
			string[] disableFreeInapps = PluginManager.GetRemoteParameter (@"PM_DISABLE_FREE_INAPPS").Split(';');
			for (int currentInappIndex = 0; currentInappIndex != disableFreeInapps.Length; ++currentInappIndex) {
				if(!(string.IsNullOrEmpty(disableFreeInapps[currentInappIndex]))){
					if (PlayerPrefs.GetInt (FastHash.GenerateFastUniqueHash (@"FREE_INAPP_" + disableFreeInapps [currentInappIndex]), 0) == 1) {
						PlayerPrefs.SetInt (FastHash.GenerateFastUniqueHash (@"FREE_INAPP_" + disableFreeInapps [currentInappIndex]), 0);
						DisableInappUnlocking (disableFreeInapps [currentInappIndex]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies notification settings from the configs into PlayerPrefs. A remote body overrides the
	/// local one because it is written second. Per-notification keys are 1-based, so a count of 2
	/// reads entries _1 and _2.
	/// </summary>
	private void LoadNotificationsFromServer(){
		if (PluginManager.GetLocalParameter (@"PM_LOCAL_NOTIFICATION_BODY") != string.Empty) {
			PlayerPrefs.SetString(@"PM_LOCAL_NOTIFICATION_BODY",  PluginManager.GetLocalParameter (@"PM_LOCAL_NOTIFICATION_BODY"));
		}

		if (PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATION_BODY") != string.Empty) {
			PlayerPrefs.SetString(@"PM_LOCAL_NOTIFICATION_BODY",  PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATION_BODY"));
		}

		// Varied texts are enabled when the local flag is TRUE and the remote flag is not FALSE,
		// or when the remote flag alone is TRUE.
		if ((PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATION_DIFFERENT_TEXTS").ToUpper () != @"FALSE" && PluginManager.GetLocalParameter (@"PM_LOCAL_NOTIFICATION_DIFFERENT_TEXTS").ToUpper () == @"TRUE")
		    || PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATION_DIFFERENT_TEXTS").ToUpper () == @"TRUE") {
			if (PluginManager.GetLocalParameter (@"PM_LOCAL_NOTIFICATION_TEXTS") != string.Empty) {

				TextAsset quoteFile = Resources.Load (PluginManager.GetLocalParameter (@"PM_LOCAL_NOTIFICATION_TEXTS")) as TextAsset;

				string quoteText = quoteFile.text;

				PlayerPrefs.SetString (@"PM_LOCAL_NOTIFICATION_TEXTS", quoteText);

				PlayerPrefs.SetString (@"PM_LOCAL_NOTIFICATION_DIFFERENT_TEXTS", @"TRUE");
			} else {
				PlayerPrefs.SetString (@"PM_LOCAL_NOTIFICATION_DIFFERENT_TEXTS", @"FALSE");
			}

			// The remote text URL is downloaded asynchronously; on success it replaces the text
			// just stored from the local resource.
			if (PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATION_TEXTS") != string.Empty) {
				StartCoroutine (DownloadQueotes (PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATION_TEXTS")));
			}
		} else {
			PlayerPrefs.SetString (@"PM_LOCAL_NOTIFICATION_DIFFERENT_TEXTS", @"FALSE");
		}

		// Stays 0 when PM_LOCAL_NOTIFICATIONS_COUNT is absent, so the loop below does nothing.
		int notificationsCount = 0;
		
		if (PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATIONS_COUNT") != string.Empty){

			// A non-numeric count stops the method here, so no per-notification entries are
			// written at all.
			if (!int.TryParse(PluginManager.GetRemoteParameter (@"PM_LOCAL_NOTIFICATIONS_COUNT"), out notificationsCount)){
				return;
			}

			PlayerPrefs.SetInt(@"PM_LOCAL_NOTIFICATIONS_COUNT", notificationsCount);
		}

		for (int i = 0; i != notificationsCount; ++i) {

			string body = PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_BODY_" + (i + 1).ToString());

			// A language-specific body wins when present, with the key suffixed by
			// Application.systemLanguage in uppercase, for example
			// PM_LOCAL_NOTIFICATION_BODY_1_GERMAN.
			if ( PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_BODY_" + (i + 1).ToString() + @"_" + Application.systemLanguage.ToString().ToUpper () ) != string.Empty ){
				body = PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_BODY_" + (i + 1).ToString() + @"_" + Application.systemLanguage.ToString().ToUpper ());
			}
			
			float fireDate = 0;

			// An entry is stored only when its fire date parses as a float and its body is
			// non-empty; otherwise earlier stored values for that index are left untouched.
			if ( float.TryParse(PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_FIREDATE_" + ( i + 1 )), out fireDate) && body != string.Empty)
			{
				if (PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_DAYS_" + (i + 1)) != string.Empty)
				{
					PlayerPrefs.SetString(@"PM_LOCAL_NOTIFICATION_DAYS_" + ( i + 1 ), PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_DAYS_" + ( i + 1 )));
				}

				if (PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_TIME_" + (i + 1)) != string.Empty){
					PlayerPrefs.SetString(@"PM_LOCAL_NOTIFICATION_TIME_" + ( i + 1 ), PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_TIME_" + ( i + 1 )));
				}
				int period = 0;

				if (PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_PERIOD_" + (i + 1)) != string.Empty 
                    && int.TryParse(PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_PERIOD_" + (i + 1)), out period))
				{
					PlayerPrefs.SetInt(@"PM_LOCAL_NOTIFICATION_PERIOD_" + ( i + 1 ), period);
				}

				PlayerPrefs.SetString (@"PM_LOCAL_NOTIFICATION_BODY_" + (i + 1), body);
				PlayerPrefs.SetFloat(@"PM_LOCAL_NOTIFICATION_FIREDATE_" + ( i + 1 ), fireDate);
				// Always written, even as an empty string, so a stale unlock key from an earlier
				// config is cleared.
				PlayerPrefs.SetString(@"PM_LOCAL_NOTIFICATION_UNLOCK_INAPP_" + ( i + 1 ), PluginManager.GetRemoteParameter(@"PM_LOCAL_NOTIFICATION_UNLOCK_INAPP_" + ( i + 1 )));
			}

		}
	}

	/// <summary>
	/// Writes only when the request finished without an error; a failed download keeps the
	/// previously stored texts.
	/// </summary>
	private IEnumerator DownloadQueotes(string path){
		
		WWW www = new WWW(path);

		yield return www;

		if (www.isDone && string.IsNullOrEmpty(www.error)){
			PlayerPrefs.SetString(@"PM_LOCAL_NOTIFICATION_TEXTS", www.text);
			PlayerPrefs.SetString(@"PM_LOCAL_NOTIFICATION_DIFFERENT_TEXTS", @"TRUE");
		}
	}

	protected void CheckLaunchAfterNotification(){
	}

	protected void CheckLaunchAfterLocalNotification(){
	}

	protected void CheckLaunchAfterRemoteNotification(){
	}

	protected void OnRefreshConfigSuccess(){

	}

    protected void OnRefreshConfigFail()
    {

    }

	/// <summary>
	/// Fallback values used when the first load fails. They are read from PlayerPrefs with built-in
	/// defaults, for example 5 seconds between ads and no double ads.
	/// </summary>
	private void InitDefaultXmlParams(){
		// The default is DateTime.Now formatted in the current culture, which DateTime.Parse reads
		// back under the same culture.
		timeOfChangeVersion = DateTime.Parse (PlayerPrefs.GetString ("timeOfChangeVersion", DateTime.Now.ToString()));
		
		delayBetweenAds = PlayerPrefs.GetFloat ("delayBetweenAds", 5.0f);
		
		delayBeforeFirstAdInFirstSession = PlayerPrefs.GetFloat ("delayBeforeFirstAdInFirstSession", 0f);
		
		delayBeforeFirstAd = PlayerPrefs.GetFloat ("delayBeforeFirstAd", 0f);

		if (PlayerPrefs.GetInt ("noAdsInFirstSession", 0) == 1) {
			noAdsInFirstSession = true;
		} else {
			noAdsInFirstSession = false;
		}
		
		updateString = PlayerPrefs.GetString ("updateString", @"Bug fix");
		
		if (PlayerPrefs.GetInt ("doubleAdsOn", 0) == 1) {
			doubleAdsOn = true;
		} else {
			doubleAdsOn = false;
		}
	}

	/// <summary>
	/// Sets readingXML before starting the load so RefreshConfig ignores calls until IsXMLReaded
	/// runs.
	/// </summary>
	private void InitXmlConfig(string configUrl){
		lastConfigRefresh = DateTime.Now;
		
		readingXML = true;

		XmlLoader.instance.LoadXml (configUrl);
	}

	private void InitXmlConfig(){
		lastConfigRefresh = DateTime.Now;
		
		readingXML = true;

		// The persistent test key is read first and the single-use key second, so when both are
		// set the single-use URL wins this start. The persistent one then applies from the next
		// start.
		xmlUrl = PlayerPrefs.GetString (@"PM_NEW_START_CNF_FOR_TEST", xmlUrl);

		xmlUrl = PlayerPrefs.GetString(@"PM_NEW_SINGLE_START_CNF_FOR_TEST", xmlUrl);
		
		PlayerPrefs.DeleteKey(@"PM_NEW_SINGLE_START_CNF_FOR_TEST");

		XmlLoader.instance.LoadXml (xmlUrl);
	}

	/// <summary>
	/// Configs collected during one load chain. The bottom entry is the root config, and each
	/// chained campaign config is pushed above it.
	/// </summary>
	private Stack<Dictionary<string, string>> xmlConfigs;

	/// <summary>
	/// Runs for every loaded config. It stays subscribed from Initialize, so each config fetched by
	/// LoadXmlWithName also re-enters here, and the chain continues until a config has none of the
	/// campaign keys checked below.
	/// </summary>
	private void GetNewConfig(Dictionary<string, string> config)
	{
		if (xmlConfigs == null) {
			xmlConfigs = new Stack<Dictionary<string, string>>();
		}

		xmlConfigs.Push (config);

		string tempValue;

		if (TryGetString (config, @"PM_CP_START_ON", out tempValue)
		    && tempValue == @"FALSE") {
			PlayerPrefs.SetString (@"PM_CP_START_ON", @"FALSE");
		}

		if (TryGetString (config, @"PM_CP_START_IS_VIDEO", out tempValue)) {
			if (tempValue == @"TRUE") {
				PlayerPrefs.SetString (@"PM_CP_START_IS_VIDEO", @"TRUE");
			} else {
				PlayerPrefs.SetString (@"PM_CP_START_IS_VIDEO", @"FALSE");
			}
		}

		if (TryGetString (config, @"PM_CP_AFTER_WHICH_START", out tempValue)) {
			int timesBeforeCPShow = 0;

			if (int.TryParse (tempValue, out timesBeforeCPShow)) {
				PlayerPrefs.SetInt (@"PM_CP_AFTER_WHICH_START", timesBeforeCPShow);
			}
		}
		
		if (TryGetString (config, @"ACTUAL_VERSION_ON_APPSTORE", out tempValue))
		{
			// Count 1 means this is the root config, so only the root sets the store version.
			if (!string.IsNullOrEmpty(tempValue) && xmlConfigs.Count == 1) {
				actualVersionOnAppstoreParts = ParseVersion(tempValue);
			}
			
			// An empty store version parses to {0}. When the store version is older than
			// actualVersion (for example store "1.1" against running "1.2"), REVIEW_CAMPAIGN is
			// loaded and campaign selection is skipped.
			if (CompareVersion(ParseVersion (tempValue), ParseVersion (actualVersion)) < 0) {
				if (TryGetString (config, @"REVIEW_CAMPAIGN", out tempValue)) {
					LoadXmlWithName(tempValue);

					return;
				}
			}
		}


		if (xmlConfigs.Count == 1 && TryGetString (config, @"PM_CROSS_PROMO_CONFIG", out tempValue)) {
			if (PlayerPrefs.GetString (@"PM_CP_CONF", null) != tempValue) {
			} else if (PlayerPrefs.GetString (@"PM_CP_CONF", null) != null) {
			}
		}

		// systemMemorySize is in megabytes. The thresholds rise, so the first one at or above the
		// device memory with a matching key wins. For 1500 MB, 512 and 1024 fail, then
		// ADS_CAMP_MEMORY_2048 is tried, then 4096.
		int systemMemory = SystemInfo.systemMemorySize;
		int[] memoryThresholdsMb = {512, 1024, 2048, 4096};
		string memoryCampaign = string.Empty;

		for (int i=0; i != memoryThresholdsMb.Length; i++) {
			string campaign;
			if (systemMemory <= memoryThresholdsMb [i] && TryGetString (config, @"ADS_CAMP_MEMORY_" + memoryThresholdsMb [i], out campaign)) {
				memoryCampaign = campaign;
				break;
			}
		}
		
		// Priority order: tier/device-class campaign, memory campaign, ADS_CAMPAIGN,
		// ADS_CAMPAIGN_URL, OVERRIDED_URL. Only when none applies is the collected stack
		// interpreted.
		if (TryGetCampaignByTierAndDeviceClass(config, out tempValue)){
			LoadXmlWithName(tempValue);
		} else if (memoryCampaign != string.Empty){
			LoadXmlWithName(memoryCampaign);
		} else if (TryGetString(config, @"ADS_CAMPAIGN", out tempValue)){
			tempValue = ChangeCampaignForLocation(tempValue, config);
			LoadXmlWithName(tempValue);
		} else if (TryGetString (config, @"ADS_CAMPAIGN_URL", out tempValue)) {
			var nextCampaign = ChangeCampaignForLocation (tempValue, config);
			if (nextCampaign != tempValue) {
				LoadXmlWithName (nextCampaign);
			} else
				XmlLoader.instance.LoadXml (tempValue);
		} else if (TryGetString(config, @"OVERRIDED_URL", out tempValue)){
			LoadXmlWithName(tempValue);
		} else {
			AllConfigXmlsInterpretation ();
		}

	}

	/// <summary>
	/// PM_TIERS must be a JSON object mapping tier names to lists. When a tier is chosen, the
	/// result is the config key name, preferring the device-class variant. Any exception, such as
	/// malformed JSON, is swallowed and yields false.
	/// </summary>
	private bool TryGetCampaignByTierAndDeviceClass(Dictionary<string, string> config, out string campaign){
		campaign = string.Empty;
		if (config.ContainsKey(@"PM_TIERS")){
			try {
				var tierNameTierArg = Json.Deserialize (config [@"PM_TIERS"].ToString ()) as Dictionary<string, object>;
				string tierName = null;

				foreach (var currentTier in tierNameTierArg.Keys) {
					var tierArgs = tierNameTierArg [currentTier] as List<object>;

				}

				if (tierName != null) {
					if (config.ContainsKey(@"ADS_CAMPAIGN_" + tierName + @"_" + GetDeviceClass())){
						campaign = @"ADS_CAMPAIGN_" + tierName + @"_" + GetDeviceClass();
						return true;
					} else if (config.ContainsKey(@"ADS_CAMPAIGN_" + tierName)){
						campaign = @"ADS_CAMPAIGN_" + tierName;
						return true;
					}
				}
			} catch (Exception) {

			}
		}
		return false;
	}

	private string GetDeviceClass(){
		return string.Empty;
	}

	/// <summary>
	/// The location code is androidLang, not a geographic lookup. First, LOCATION_CAMPAIGN replaces
	/// the campaign when that code appears in the semicolon list LOCATIONS_FOR_CHANGE_CAMPAIGN
	/// (case-insensitive). Then LOCATION_CAMPAIGN_&lt;CODE&gt; overrides both; for example, code
	/// "de" with LOCATION_CAMPAIGN_DE present returns that value.
	/// </summary>
	private string ChangeCampaignForLocation(string campaign, Dictionary<string, string> config){

		string locationCountry = @"en";
		
		locationCountry = androidLang;

		string newCampaign;

		if (TryGetString(config, @"LOCATION_CAMPAIGN", out newCampaign) && TryGetString(config, @"LOCATIONS_FOR_CHANGE_CAMPAIGN", out
			                                                                               string languages)){
			string[] countries = languages.Split(';');
			for (int i = 0; i != countries.Length; ++i){
				
				if (countries[i].ToUpper() == locationCountry.ToUpper()){
					
					campaign = newCampaign;
				}
			}
		}

		if (TryGetString(config, @"LOCATION_CAMPAIGN_" + locationCountry.ToUpper(), out string locationCampaign))
			campaign = locationCampaign;

		return campaign;
	}

	/// <summary>
	/// The name is appended to the base path without a separator, so ftp_url must end with a slash.
	/// Both event handlers are added per call and remove themselves on success or failure.
	/// </summary>
	private void LoadXmlWithName(string xmlName)
	{
		string path = PluginManager.GetLocalParameter(@"ftp_url");
		
		if (path == string.Empty || path == null)
		{
			path = @"http://config-host.example/configs/";
		}

		string configUrl = path + string.Empty + xmlName;
		
		// Records the full URL being fetched; CampaignXmlLoadFail deletes it, so a failed campaign
		// leaves no stale value.
		PlayerPrefs.SetString(@"PMLoadedCampaign", configUrl);

		XmlLoader.instance.XmlLoadFailEvent += CampaignXmlLoadFail;

		XmlLoader.instance.XmlLoadEvent += CampaignXmlLoaded;

		XmlLoader.instance.LoadXml (configUrl);
	}

	private void CampaignXmlLoadFail(string path)
	{
		PlayerPrefs.DeleteKey(@"PMLoadedCampaign");

		XmlLoader.instance.XmlLoadFailEvent -= CampaignXmlLoadFail;

		XmlLoader.instance.XmlLoadEvent -= CampaignXmlLoaded;
	}

	private void CampaignXmlLoaded(Dictionary<string, string> dict)
	{
		XmlLoader.instance.XmlLoadFailEvent -= CampaignXmlLoadFail;

		XmlLoader.instance.XmlLoadEvent -= CampaignXmlLoaded;
	}

	/// <summary>
	/// Pops the most recently loaded config first and the root last. Because LoadPublicConfig
	/// overwrites existing keys, the root config's values win over campaign values for the same
	/// key.
	/// </summary>
	private void AllConfigXmlsInterpretation(){
		
		if (remoteParameters != null)
			remoteParameters.Clear ();

		while (xmlConfigs.Count > 0) {
			ConfigXmlInterpretation (xmlConfigs.Pop ());
		}

		// Shows the update popup only when the running version is strictly older than the store
		// version taken from the root config.
		if (CompareVersion (actualVersionParts, actualVersionOnAppstoreParts) < 0) {
			etceteraDisplayed = true;
			ShowUpdatePopup ();
		}
		
		PlayerPrefs.SetInt (@"HAVE_XML_FROM_SERVER", 1);

		if (isXMLReaded) {
		}

		// Values are applied before IsXMLReaded, so IsPluginManagerReady never reports true while
		// parameters are still stale.
		SetConfiguration ();

		IsXMLReaded ();
		
		OnRefreshConfigSuccess ();
	}

	private void SetConfiguration(){
		SetMainParameters();
		
		LoadNotificationsFromServer ();
	}
	
	/// <summary>
	/// Merges a partial update into the existing parameters, turning values into strings with
	/// ToString, and then reapplies every setting; keys missing from diff keep their old values.
	/// </summary>
	private void UpdateConfiguration(Dictionary<string, object> diff){
		if (remoteParameters == null)
			remoteParameters = new Dictionary<string, string>();
		
		foreach (string key in diff.Keys) {
			if (remoteParameters.ContainsKey (key))
				remoteParameters [key] = diff [key].ToString ();
			else
				remoteParameters.Add (key, diff [key].ToString ());
		}
		SetConfiguration ();
	}

	/// <summary>
	/// Copies remote parameters into fields and PlayerPrefs. Numbers go through float.TryParse with
	/// the current culture, so "1.5" may fail where the decimal separator is a comma; a failure
	/// then restores the listed default.
	/// </summary>
	private void SetMainParameters(){

		string value = string.Empty;
		float floatValue = 0.0f;
		bool boolValue = false;

		if (PluginManager.GetRemoteParameter(@"PM_APP_appId") != string.Empty
			&& PluginManager.GetRemoteParameter(@"PM_APP_appId") != appId) {
			appId = PluginManager.GetRemoteParameter(@"PM_APP_appId");
		}

		// Any value other than exactly FALSE, including an empty one, stores TRUE.
		if (PluginManager.GetParameter(@"PM_CP_START_ON") == "FALSE")
		{
			PlayerPrefs.SetString(@"PM_CP_START_ON", "FALSE");
		}
		else 
		{
			PlayerPrefs.SetString(@"PM_CP_START_ON", "TRUE");
		}
		
		if (PluginManager.GetRemoteParameter(@"PM_CP_START_IS_VIDEO") == "TRUE")
		{
			PlayerPrefs.SetString(@"PM_CP_START_IS_VIDEO", "TRUE");
		}
		else
		{
			PlayerPrefs.SetString(@"PM_CP_START_IS_VIDEO", "FALSE");
		}

		if (PluginManager.GetRemoteParameter(@"PM_CROSS_PROMO_CONFIG") != string.Empty)
		{
			if (PlayerPrefs.GetString(@"PM_CP_CONF", null) != PluginManager.GetRemoteParameter(@"PM_CROSS_PROMO_CONFIG"))
			{
			}
			else if (PlayerPrefs.GetString(@"PM_CP_CONF", null) != null)
			{
			}
		}

		if (PluginManager.GetRemoteParameter(@"PM_II_LAUNCH_DELAY") != string.Empty)
		{
			int temp;

			if (int.TryParse(PluginManager.GetRemoteParameter(@"PM_II_LAUNCH_DELAY"), out temp))
			{
				timeOfLaunch = temp;
			}
		}

		if (PluginManager.GetRemoteParameter(@"PM_BACKGROUND_AD_DELAY") != string.Empty)
		{
			if (!float.TryParse(PluginManager.GetRemoteParameter(@"PM_BACKGROUND_AD_DELAY"), out pmBackgroundDelayAd))
			{
				pmBackgroundDelayAd = 30.0f;
			}
		}

		if (PluginManager.GetRemoteParameter(@"PM_CP_REFRESH_DELAY") != string.Empty)
		{
			if (!float.TryParse(PluginManager.GetRemoteParameter(@"PM_CP_REFRESH_DELAY"), out CPRefreshTime))
			{
				CPRefreshTime = 60.0f;
			}
		}

		if (PluginManager.GetRemoteParameter(@"PM_VIDEO_DELAY") != string.Empty)
		{
			if (!float.TryParse(PluginManager.GetRemoteParameter(@"PM_VIDEO_DELAY"), out autoCacheDelay))
			{
				autoCacheDelay = 1.5f;
			}
		}

		if (PluginManager.GetRemoteParameter(@"PM_BCKG_RATE_DELAY") != string.Empty)
		{
			if (!float.TryParse(PluginManager.GetRemoteParameter(@"PM_BCKG_RATE_DELAY"), out backgroundRateTime))
			{
				backgroundRateTime = 1.0f;
			}
		}

		if (PluginManager.GetRemoteParameter(@"PM_CONFIG_REFRESH_DELAY") != string.Empty)
		{
			if (!float.TryParse(PluginManager.GetRemoteParameter(@"PM_CONFIG_REFRESH_DELAY"), out configRefreshDelay))
			{
				configRefreshDelay = 10.0f;
			}
		}

		if (PluginManager.GetRemoteParameter(@"ENABLE_ICONS").ToUpper() == "TRUE") {
		}
		else if (PluginManager.GetRemoteParameter(@"ENABLE_ICONS").ToUpper() == "FALSE") {
		}

		if (PluginManager.GetRemoteParameter(@"PM_DEBUG_ON").ToUpper() == "TRUE") {
		}
		else if (PluginManager.GetRemoteParameter(@"PM_DEBUG_ON").ToUpper() == "FALSE") {
		}

		PluginManager.GetParameter(@"PM_LOG_LEVEL");
		
		if (TryGetString(remoteParameters, "UPDATE_DESCRIPTION", out value)){
			updateString = value;
		}
		
		// bool.TryParse accepts only true/false in any case, so "1" or "yes" leaves doubleAdsOn
		// unchanged.
		if (TryParseBool(remoteParameters, "DOUBLE_ADS", out boolValue)){
			doubleAdsOn = boolValue;
		}
		
		if (TryParseFloat(remoteParameters, "DELAY_BETWEEN_ADS", out floatValue)){
			delayBetweenAds = floatValue;
		}

		if (TryParseFloat(remoteParameters, @"DELAY_BEFORE_FIRST_AD_IN_FIRST_SESSION", out floatValue)){
			delayBeforeFirstAdInFirstSession = floatValue;
		}
		
		if (TryParseBool(remoteParameters, "PM_NO_ADS_IN_FIRST_RUN", out boolValue)){
			noAdsInFirstSession = boolValue;
		}

		if (TryParseFloat(remoteParameters, @"PM_DELAY_BEFORE_FIRST_AD", out floatValue)){
			delayBeforeFirstAd = floatValue;
		}
	}

	/// <summary>
	/// Adds or overwrites keys one by one, so a later call replaces values from an earlier one
	/// while keeping keys it does not mention.
	/// </summary>
	private void LoadPublicConfig (Dictionary<string, string> config)
	{
		if (remoteParameters == null)
		remoteParameters = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> line in config) {
			if (remoteParameters.ContainsKey (line.Key))
				remoteParameters [line.Key] = line.Value;
			else
				remoteParameters.Add (line.Key, line.Value);
		}
	}

	private void ConfigXmlInterpretation (Dictionary<string, string> config)
	{
		LoadPublicConfig (config);
	}

	/// <summary>
	/// The local fallback is built once and cached. Any exception while building leaves localXML
	/// null, so nothing is interpreted. Otherwise the stack is reset to hold only this config
	/// before interpretation.
	/// </summary>
	private void TryGetLoaclXml(){
		if (localXML == null){

			Dictionary<string, string> temp = null; 

			try{
				temp = new Dictionary<string, string>();

				localXML = new Dictionary<string, string>();

				foreach (KeyValuePair<string, string> line in temp)
				{
					localXML.Add (line.Key, line.Value);
				}


			} catch (Exception) {
				localXML = null;
			}
		}

		if (localXML != null){
		
			if (xmlConfigs == null) {
				xmlConfigs = new Stack<Dictionary<string, string>>();
			} else {
				xmlConfigs.Clear();
			}

			xmlConfigs.Push (localXML);
			
			AllConfigXmlsInterpretation ();
			return;
		}
	}

	/// <summary>
	/// Defaults and the local fallback are applied only when no config has been read yet; a failed
	/// later refresh keeps the current values. HAVE_XML_FROM_SERVER is set to 0 after
	/// TryGetLoaclXml, overriding the 1 written by AllConfigXmlsInterpretation.
	/// </summary>
	private void ConfigXmlReadFail(string xmlUrl){
		if (!isXMLReaded){
			InitDefaultXmlParams ();
			TryGetLoaclXml ();

			PlayerPrefs.SetInt (@"HAVE_XML_FROM_SERVER", 0);
		}
		IsXMLReaded ();
	
		OnRefreshConfigFail ();
	}

	/// <summary>
	/// Reuses an existing PMTesterGUI object by name, so repeated calls do not create duplicates,
	/// and reparents it under this manager.
	/// </summary>
	private void PrepareTesterGUI(){
		
		GameObject testerGui = GameObject.Find ("PMTesterGUI");
		
		if (testerGui == null) {
			testerGui = Instantiate(Resources.Load("PluginManager/PMTesterGUI")) as GameObject;
			testerGui.name = "PMTesterGUI";
		}
		
		testerGui.transform.parent = transform;
	}

	/// <summary>
	/// Accepts '.' or ',' as separators and turns any non-numeric part into 0. For example,
	/// "1.2b.3" gives {1,0,3}, "2,5" gives {2,5} and "" gives {0}.
	/// </summary>
	protected int[] ParseVersion(string version)
	{
		string[] versionParts = version.Split(new char[] { '.', ',' });
		int[] parts = new int[versionParts.Length];
		for (int i = 0; i < versionParts.Length; i++)
		{
			if (!int.TryParse(versionParts[i], out parts[i]))
			{
				parts[i] = 0;
			}
		}
		return parts;
	}

	/// <summary>
	/// Returns 1, 0 or -1. A null array always compares as older (-1). Missing trailing parts count
	/// as 0, so {1,2} equals {1,2,0} while {1,2} is older than {1,2,1}.
	/// </summary>
	protected int CompareVersion(int[] x, int[] y)
	{
		int result = 0;
		
		if (x == null || y == null)
		{
			return -1;
		}
		
		int maxLength = x.Length <= y.Length ? y.Length : x.Length;
		
		for (int i = 0; i < maxLength; i++)
		{
			if ((x.Length > i) && (y.Length > i))
			{
				if (x[i] > y[i])
				{
					return 1;
				}
				else if (x[i] < y[i])
				{
					return -1;
				}
			}
			else if (x.Length > i)
			{
				if (x[i] > 0)
				{
					return 1;
				}
			}
			else if (y[i] > 0)
			{
				return -1;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns false both for a missing key and for text that bool.TryParse rejects; in either case
	/// value is false.
	/// </summary>
	protected bool TryParseBool(Dictionary<string, string> dict, string key, out bool value)
	{
		value = false;
		
		if (!dict.ContainsKey(key))
			return false;
		
		if (!bool.TryParse(dict[key], out value))
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Uses the current culture's number format; value is 0 whenever false is returned.
	/// </summary>
	protected bool TryParseFloat(Dictionary<string, string> dict, string key, out float value)
	{
		value = 0.0f;
		
		if (!dict.ContainsKey(key))
			return false;
		
		if (!float.TryParse(dict[key], out value))
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Returns an empty string for a missing key or a null value, so callers can compare without
	/// null checks.
	/// </summary>
	protected string TryGetString(Dictionary<string, string> dict, string key)
	{
		if (!dict.ContainsKey(key))
			return string.Empty;
		
		if (dict[key] == null)
			return string.Empty;
		
		return dict[key];
	}
	
	/// <summary>
	/// Unlike the single-result overload, this returns true for a present key even when its value
	/// is null or empty.
	/// </summary>
	protected bool TryGetString(Dictionary<string, string> dict, string key, out string value)
	{
		value = string.Empty;
		
		if (!dict.ContainsKey(key))
			return false;
		
		value = dict[key];
		
		return true;
	}
	
	protected bool TryParseEnum<T>(Dictionary<string, string> dict, string key, out T value)
	{
		value = default(T);
		
		string enumValueString;
		
		if (!TryGetString(dict, key, out enumValueString))
			return false;
		
		if (!TryGetEnum(enumValueString, out value))
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Parsing ignores case. IsDefined then rejects numeric strings such as "42" that Enum.Parse
	/// accepts but that match no member. A T that is not an enum makes Enum.Parse throw, which is
	/// caught and returns false.
	/// </summary>
	private bool TryGetEnum<T>(string enumValueString, out T value)
	{
		value = default(T);
		
		try
		{
			value = (T)Enum.Parse(typeof(T), enumValueString, true);
		}
		catch (Exception)
		{
			return false;
		}
		
		if (!Enum.IsDefined(typeof(T), value))
			return false;

		return true;
	}
}
