/*
 * Decides what happens when the player crashes or runs out of time: ignore it, rewind time with
 * the recorder, grant a short invulnerability, or pause and open a continue menu. HandleCrash
 * filters out crashes that should not count, may wait, and then TryHandlingCrash tries the
 * built-in protection methods before falling back to menus gated by IntervalAction counters. A
 * menu reports back through EndGame or ContinueGame. IsHandlingCrash, crashBlocksCount,
 * invulStartTime and endGameEvent are shared by all these paths, and every outcome leaves through
 * the ShouldGameEnd event, which GameManager level-load and restart events reset around.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using ParkingGame;
using Settings;
using UnityEngine;


public class CrashHandling : MonoBehaviour
{
    /// <summary>
    /// Passed to HandleCrash. CruelCrash is handled even when the config does not end the game at a
    /// crash; EndAreaCrash is handled even during invulnerability, which it cancels, and in Baby
    /// rewind mode it gets a forced rewind instead of invulnerability.
    /// </summary>
    public enum CrashContext
    {
        RegularCrash,
        StuckCrash,
        EndAreaCrash,
        CruelCrash,
    }

    /// <summary>
    /// Sent through ShouldGameEnd. ContinueGame is also sent for crashes that are ignored, and
    /// CrashHandlingCanceled when a crash arrives while another is still being handled.
    /// </summary>
    public enum CrashHandlingResult
    {
        EndGame,
        ContinueGame,
        CrashHandlingCanceled,
    }

    /// <summary>
    /// Records which path opened the menu, so EndGame shows the crash message only for Crash and
    /// ContinueAfterCountdown chooses the matching recovery.
    /// </summary>
    public enum EndGameEvent
    {
        Crash,
        OutOfTime,
    }

    /// <summary>
    /// Seconds of invulnerability after a second chance or a finished rewind, and also the length
    /// of the optional-rewind window; zero or less makes StartInvulnerability do nothing.
    /// </summary>
    public float invulnerabilityDuration = 6f; 

    /// <summary>
    /// Time.time at which protection began; CrashProtectionActive needs it positive.
    /// StopInvulnerability negates it, and HandleLevelLoaded sets it to 0, both of which make the
    /// check fail.
    /// </summary>
    public float invulStartTime;



    /// <summary>
    /// Raised once per decision; subscribers act on the result, and rewind paths raise it only
    /// after the rewind finishes.
    /// </summary>
    public event Action<CrashHandlingResult> ShouldGameEnd;
    
    /// <summary>
    /// The argument is invulnerabilityDuration at the moment protection starts.
    /// </summary>
    public event Action<float> InvulnerabilityStarted;

    public event Action InvulnerabilityCanceled;

    public event Action CrashHandlingStarted;

    public event Action CrashHandlingCanceled;

    //menus
    private string videosMenuName = "CrashVideoAdMenu";
    /// <summary>
    /// Names passed to MenuManager; TryShowIAPOnlyCrash needs this menu to exist before the IAP
    /// offer can be chosen.
    /// </summary>
    private string iapMenuName = "CrashIAPMenu";
    private string currencyMenuName = "CrashCurrencyMenu";

    /// <summary>
    /// TryShowIAPOnlyOutOfTime needs the continue IAP menu to exist before offering more time.
    /// </summary>
    private string continueVideoAdMenuName = "ContinueVideoAdMenu";
    private string continueIAPMenuName = "ContinueIAPMenu";
    private string continueCurrencyMenuName = "ContinueCurrencyMenu";

    /// <summary>
    /// Store item checked by ProtectionInappDefined and IsProtectingInappPurchased.
    /// </summary>
    private string iapProtectionName = "iap_game_over_protection";

    //configuration settings variables
    private int crashBlocksCount;
    
    //variables for current instance
    private string currentMenuName;
    private EndGameEvent endGameEvent;

    /// <summary>
    /// True while a menu is open, while a rewind runs until the recorder returns to Recording, and
    /// during a delayed crash when recording is on; HandleCrash and StartHandlingCrash refuse new
    /// work while it is set.
    /// </summary>
    public bool IsHandlingCrash { get; private set; }
    
    /// <summary>
    /// Set by HandleCrash before handling starts, so TryStartCrashHandlingMethod can pick the
    /// Baby-mode variant.
    /// </summary>
    public CrashContext CurrentCrashContext { get; private set; }

    //intervals
    private IntervalAction crashAdPopupInterval;
    /// <summary>
    /// Each interval pairs a stored counter pref with a remote interval parameter, and CanDoAction
    /// gates the matching popup; crash and out-of-time counters are kept apart but share the same
    /// remote intervals.
    /// </summary>
    private IntervalAction crashIAPPopupInterval;

    private IntervalAction outOfTimeAdPopupInterval;
    private IntervalAction outOfTimeIAPInterval;

    //singleton
    private static CrashHandling instance;

    /// <summary>
    /// Found lazily with FindObjectOfType and cached; stays null when no instance is in the scene.
    /// </summary>
    public static CrashHandling Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CrashHandling)) as CrashHandling;
            }

            return instance;
        }
    }

    /// <summary>
    /// Needs GameManager.Instance to exist at Start, since it subscribes to its level, restart and
    /// end-animation events here.
    /// </summary>
    void Start()
    {
        int startCount = 1;

        crashAdPopupInterval = new IntervalAction(PrefNamesInt.CrashCountSinceAdPopup, RemoteParamName.CRASH_AD_POPUP_INTERVAL, startCount);
        crashIAPPopupInterval = new IntervalAction(PrefNamesInt.CrashCountSincePopup, RemoteParamName.GAME_PROTECTION_POPUP_INTERVAL, startCount);

        outOfTimeAdPopupInterval = new IntervalAction(PrefNamesInt.OutOfTimeCountSinceAd, RemoteParamName.CRASH_AD_POPUP_INTERVAL, startCount);
        outOfTimeIAPInterval = new IntervalAction(PrefNamesInt.OutOfTimeCountSincePopup, RemoteParamName.GAME_PROTECTION_POPUP_INTERVAL, startCount);

        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        GameManager.Instance.GameRestart += HandleLevelRestart;
        GameManager.Instance.EndGameAnimation.AnimationStarted += HandleAnimationStarted;
    }

    /// <summary>
    /// Null checks guard against the other singletons being gone during teardown; the recorder
    /// listener is removed in case a rewind was still pending.
    /// </summary>
    void OnDestroy()
    {
        if(GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            GameManager.Instance.GameRestart -= HandleLevelRestart;
        }
        if(GameStateRecorder.Instance != null)
        {
            GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
        }
    }

    /// <summary>
    /// Per-level reset: drops any pending rewind listener, zeroes crashBlocksCount so first-crash
    /// options return, and zeroes invulStartTime so protection reads as inactive.
    /// </summary>
    void HandleLevelLoaded()
    {
        if(GameStateRecorder.Instance != null)
        {
            GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
        }
        crashBlocksCount = 0;
        invulStartTime = 0f;
    }
    
    /// <summary>
    /// StopAllCoroutines cancels a pending delayed crash and the optional-rewind timer before the
    /// flag is cleared and listeners are told handling was canceled.
    /// </summary>
    void HandleLevelRestart()
    {
        StopAllCoroutines();
        IsHandlingCrash = false;
        OnCrashHandlingCanceled();
    }

    void HandleAnimationStarted()
    {
        StopInvulnerability();
    }

    /// <summary>
    /// Out-of-time path, ignored while a crash is handled. With standing time or a do-nothing
    /// timeout the game simply continues; otherwise the out-of-time menus are tried.
    /// </summary>
    public void HandleContinue()
    {
        if (!IsHandlingCrash)
        {
            if (GameConfigDataManager.Instance.Config.TimeSettings.TimeFlow == TimeFlow.Standing || GameConfigDataManager.Instance.Config.TimeSettings.TimeoutBehaviour == TimeoutBehaviour.DoNothing)
            {
                OnShouldGameEnd(CrashHandlingResult.ContinueGame);
            }
            else
            {
                endGameEvent = EndGameEvent.OutOfTime;
                TryOpenOutOfTimeMenus();
            }
        }
    }

    /// <summary>
    /// Same as the delayed overload with a delay of zero, so handling starts at once.
    /// </summary>
    public void HandleCrash(CrashContext crashContext)
    {
        Debug.Log("1111111111111");
        HandleCrash(crashContext, 0f);
    }

    public void HandleCrash(CrashContext crashContext, float startHandlingDelay)
    {
        Debug.Log("3333333333333333333333");

        // Re-entry guard: a second crash during handling is answered with CrashHandlingCanceled
        // and changes no state.
        if (IsHandlingCrash)
        {
            OnShouldGameEnd(CrashHandlingResult.CrashHandlingCanceled);
            return;
        }
        // Continues without handling when the config does not end at a crash (unless the crash is
        // cruel), in sandbox, before the game starts, or during protection. Example: a
        // RegularCrash 2 s into a 6 s invulnerability gives ContinueGame.
        if (!(GameConfigDataManager.Instance.Config.EndGameAtCrash || crashContext == CrashContext.CruelCrash) || GameSettings.Instance.levelSettings.IsModeSandbox() || !GameManager.Instance.IsGameStarted || (CrashProtectionActive() && crashContext != CrashContext.EndAreaCrash))
        {
            OnShouldGameEnd(CrashHandlingResult.ContinueGame);
            return;
        }
        // An end-area crash must not be absorbed by protection, so invulnerability is stopped and
        // handling goes on.
        if(CrashProtectionActive() && crashContext == CrashContext.EndAreaCrash)
        {
            StopInvulnerability();
        } // can't finish if you're invincible
       
        CurrentCrashContext = crashContext;
        OnCrashHandlingStarted();
        // With recording on, the flag is set now so crashes during the wait are canceled, and the
        // recorder's end limit becomes ElapsedTime minus forcedTimeRewind. Without recording the
        // flag stays false during the wait.
        if (startHandlingDelay > 0)
        {
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                IsHandlingCrash = true;
                GameStateRecorder.Instance.SetTimeEndLimit(GameManager.Instance.ElapsedTime - GameStateRecorder.Instance.forcedTimeRewind);
            }
            Debug.Log("44444444444444444");

            StartCoroutine(DelayHandlingCrash(startHandlingDelay, TryHandlingCrash));
        }
        else
        {
            TryHandlingCrash();
        }
    }

    /// <summary>
    /// Protection methods come first; on success crashBlocksCount grows, which shuts off options
    /// that need a count of 0 (second chance, free rewind) or of 1 (Fun rewind). Otherwise the
    /// crash menus are tried.
    /// </summary>
    void TryHandlingCrash()
    {
        Debug.Log("tryhandingcrash");
        if (TryStartCrashHandlingMethod())
        {
            crashBlocksCount++;
            return;
        }
        endGameEvent = EndGameEvent.Crash;
        TryOpenCrashMenus();
    }

    /// <summary>
    /// The flag is cleared before the callback; otherwise StartHandlingCrash would return early and
    /// no menu could open.
    /// </summary>
    IEnumerator DelayHandlingCrash(float waitTime, Action waitCallback)
    {
        yield return new WaitForSeconds(waitTime);

        IsHandlingCrash = false;
        waitCallback();
    }

    /// <summary>
    /// The flag stays true until HandleStateChanged sees the recorder back in Recording.
    /// </summary>
    void StartTimeRewind()
    {
        IsHandlingCrash = true;
        GameStateRecorder.Instance.StartRewind();
        GameStateRecorder.Instance.StateChanged += HandleStateChanged;
    }

    /// <summary>
    /// Ordered checks, and the first match wins. Example in Fun with recording and the protection
    /// item defined: the first crash (count 0) gets a second chance, the second (count 1) gets a
    /// rewind, and a third reaches the menus unless unlimited chances are owned. Rewind paths
    /// report ContinueGame later, from HandleStateChanged.
    /// </summary>
    bool TryStartCrashHandlingMethod()
    {
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            if (IsAsyncMultiplayerTournamentMode())
            {
                HandleCrashWithRewindOnly();
                return true;
            }
            if (IsInvincibleModeTimeRewindAvailable())
            {
                switch (CurrentCrashContext)
                {
                    case CrashContext.RegularCrash:
                        HandleCrashWithInvulnerabilityOnly();
                        OnShouldGameEnd(CrashHandlingResult.ContinueGame);
                        break;
                    case CrashContext.EndAreaCrash:
                        HandleCrashWithRewindOnly();
                        break;
                    default:
                        HandleCrashWithOptionalRewind();
                        OnShouldGameEnd(CrashHandlingResult.ContinueGame);
                        break;
                }

                return true;
            }
            if (IsFreeTimeRewindAvailable())
            {
                HandleCrashWithRewindOnly();
                return true;
            }
            if (IsFunModeTimeRewindAvailable())
            {
                HandleCrashWithRewindOnly();
                return true;
            }
            if (IsUnlimitedTimerRewindAvailable())
            {
                HandleCrashWithRewindOnly();
                return true;
            }
        }
        else if (GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Baby)
        {
            HandleCrashWithInvulnerabilityOnly();
            OnShouldGameEnd(CrashHandlingResult.ContinueGame);
            return true;
        }
        if (IsSecondChanceAvailable())
        {
            HandleCrashWithInvulnerabilityOnly();
            OnShouldGameEnd(CrashHandlingResult.ContinueGame);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Setting invulStartTime makes CrashProtectionActive cover the optional window too. The timer
    /// is restarted by name, because StopCoroutine with a string only stops coroutines that were
    /// started with that string.
    /// </summary>
    void HandleCrashWithOptionalRewind()
    {
        MessageRewindOptional();
        invulStartTime = Time.time;
        GameStateRecorder.Instance.RewindOnDemandActive = true;
        StopCoroutine("WaitAndHideRewind");
        StartCoroutine("WaitAndHideRewind");
    }

    IEnumerator WaitAndHideRewind()
    {
        // Waits one invulnerability length, then switches on-demand rewind off.
        yield return new WaitForSeconds(invulnerabilityDuration);
        GameStateRecorder.Instance.RewindOnDemandActive = false;
    }

    void HandleCrashWithRewindOnly()
    {
        MessageRewind();
        StartTimeRewind();
    }

        

    /// <summary>
    /// The menu path pauses the level, so it is resumed before invulnerability starts.
    /// </summary>
    void HandleCrashWithInvulnerabilityOnly()
    {
        MessageAnotherGo();
        
        if(GameManager.Instance.IsPaused) GameManager.Instance.PauseLevel(false);
        StartInvulnerability();
    }

    /// <summary>
    /// With a non-positive duration invulStartTime is left untouched and no event fires.
    /// </summary>
    void StartInvulnerability()
    {
        if(invulnerabilityDuration <= 0)
        {
            return;
        }
        invulStartTime = Time.time;
        OnInvulnerabilityStarted(invulnerabilityDuration);
    }

    void StopInvulnerability()
    {
        // Negating gives a non-positive value, so CrashProtectionActive fails at once.
        invulStartTime = -invulStartTime;
        OnInvulnerabilityCanceled();
    }

    /// <summary>
    /// Only a return to Recording, meaning the rewind has ended, matters. The one-shot listener is
    /// removed and invulnerability is granted only in Playing or CheckingContinue; the flag is then
    /// cleared and the game continues.
    /// </summary>
    void HandleStateChanged(GameStateRecorder.RecorderState recorderState)
    {
        Debug.Log("==== RECORDER STATE CHANGED AND DETATCHED " + recorderState);
        if (recorderState == GameStateRecorder.RecorderState.Recording)
        {
            GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
            if (GameManager.Instance.GameState == GameState.Playing ||
                GameManager.Instance.GameState == GameState.CheckingContinue)
            {
                StartInvulnerability();
            }
            IsHandlingCrash = false;
            OnShouldGameEnd(CrashHandlingResult.ContinueGame);
        }
    }

    /// <summary>
    /// TryShowVideoAdOutOfTime returns false, so only the IAP branch can open a menu. If its
    /// interval or offer refuses, the out-of-time message shows and the game ends.
    /// </summary>
    void TryOpenOutOfTimeMenus()
    {
        if (TryShowVideoAdOutOfTime())
        {
            if (outOfTimeAdPopupInterval.CanDoAction())
            {
                StartHandlingCrash(continueVideoAdMenuName);
                return;
            }
        }
        else if (TryShowIAPOnlyOutOfTime())
        {
            Debug.Log("CHECKING INTERVAL");
            if (outOfTimeIAPInterval.CanDoAction())
            {
                StartHandlingCrash(continueIAPMenuName);
                return;
            }
        }
        
        MessageOutOfTime();
        OnShouldGameEnd(CrashHandlingResult.EndGame);


    }
    
    /// <summary>
    /// TryShowVideoAdCrash returns true, so the IAP branch is never reached here; the ad interval
    /// alone decides between the ad menu and an immediate end.
    /// </summary>
    void TryOpenCrashMenus()
    {
        if (TryShowVideoAdCrash())
        {
            Debug.Log("tryshowvideoadcrash");
            if (crashAdPopupInterval.CanDoAction())
            {
                Debug.Log("999999999999999");
                StartHandlingCrash(videosMenuName);
                return;
            }
        }
        else if (TryShowIAPOnlyCrash())
        {
            if(crashIAPPopupInterval.CanDoAction())
            {
                StartHandlingCrash(iapMenuName);
                return;
            }
        }
        
        Crash();
        OnShouldGameEnd(CrashHandlingResult.EndGame);

    }

    void Crash()
    {
        MessageCrash();
    }

    /// <summary>
    /// These message helpers differ only in their offset from the default position: 50 up, or 40
    /// down for the optional rewind.
    /// </summary>
    public void MessageAnotherGo()
    {
        MessageDisplayManager.Instance.DisplayMessage("", MessageStyle.Warning, MessageDisplayManager.Instance.DefaultPosition + Vector3.up * 50f, 0.25f, 2.5f);
    }

    public void MessageRewind()
    {
        MessageDisplayManager.Instance.DisplayMessage("", MessageStyle.Warning, MessageDisplayManager.Instance.DefaultPosition + Vector3.up * 50f, 0.25f, 2.5f);
    }

    public void MessageRewindOptional()
    {
        MessageDisplayManager.Instance.DisplayMessage("", MessageStyle.Warning, MessageDisplayManager.Instance.DefaultPosition + Vector3.down * 40f, 0.25f, 2.5f);
    }

    void MessageCrash()
    {
        MessageDisplayManager.Instance.DisplayMessage("", MessageStyle.Warning, MessageDisplayManager.Instance.DefaultPosition + Vector3.up * 50f, 0.25f, 2.5f);
    }

    void MessageOutOfTime()
    {
        MessageDisplayManager.Instance.DisplayMessage("", MessageStyle.Warning, MessageDisplayManager.Instance.DefaultPosition + Vector3.up * 50f, 0.25f, 2.5f);
    }

    /// <summary>
    /// Counts only Baby rewind, unlimited chances and second chance; free rewind, Fun rewind and
    /// tournament rewind are left out.
    /// </summary>
    public bool WeHaveCrashProtection()
    {
        return IsInvincibleModeTimeRewindAvailable() ||
               IsUnlimitedTimerRewindAvailable() ||
               IsSecondChanceAvailable();
    }

    bool TryShowVideoAdOutOfTime()
    {
        return false;
    }

    bool TryShowIAPOnlyOutOfTime()
    {
        if (MenuManager.Instance.GetMenu(continueIAPMenuName) != null && CanOfferMoreTime())
        {
            return true;
        }
        return false;
    }

    bool TryShowVideoAdCrash()
    {
       return true;
    }

    bool TryShowIAPOnlyCrash()
    {
        if (MenuManager.Instance.GetMenu(iapMenuName) != null && CanOfferProtection())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Menu outcome, acted on only while handling. currentMenuName is read before the flag is
    /// cleared and the level resumed, and the crash message shows only for the crash event.
    /// </summary>
    public void EndGame()
    {
        if (IsHandlingCrash)
        {
            HandleMenusEndGame();
            IsHandlingCrash = false;

            GameManager.Instance.PauseLevel(false);

            if (endGameEvent == EndGameEvent.Crash)
            {
                Crash();
            }

            OnShouldGameEnd(CrashHandlingResult.EndGame);
        }
    }

    /// <summary>
    /// Menu outcome; ignored unless a menu-driven handling is in progress.
    /// </summary>
    public void ContinueGame()
    {
        if (IsHandlingCrash)
        {
            ContinueAfterCountdown();
        }
    }

    /// <summary>
    /// The flag is cleared first so a rewind can set it again. A crash retries the protection
    /// methods, then falls back to a rewind or invulnerability, so continuing always grants a
    /// recovery; ContinueGame is reported right away even when a rewind follows.
    /// </summary>
    void ContinueAfterCountdown()
    {
        HandleMenusContinue();
        IsHandlingCrash = false;
        switch (endGameEvent)
        {
            case EndGameEvent.Crash:
                if (!TryStartCrashHandlingMethod())
                {
                    if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
                    {
                        HandleCrashWithRewindOnly();
                    }
                    else
                    {
                        HandleCrashWithInvulnerabilityOnly();
                    }
                }
                crashBlocksCount++;
                break;
            case EndGameEvent.OutOfTime:
                HandleCrashWithInvulnerabilityOnly();
                break;
        }

        OnShouldGameEnd(CrashHandlingResult.ContinueGame);
    }

    /// <summary>
    /// Ignored while handling. The menu name is stored so HandleMenusEndGame and
    /// HandleMenusContinue know which menu answered, and the level is paused before the menu opens.
    /// </summary>
    void StartHandlingCrash(string menuName)
    {
        if (IsHandlingCrash)
        {
            return;
        }
        currentMenuName = menuName;
        IsHandlingCrash = true;

        GameManager.Instance.PauseLevel(true);
        MenuManager.Instance.OpenMenu(menuName, true);
    }

    /// <summary>
    /// Declining the video menu stores 1 in the UseAdPopupInterval pref, and continuing from it
    /// stores 0 (HandleMenusContinue); UseAdPopupInterval reads the value back.
    /// </summary>
    void HandleMenusEndGame()
    {
        if (currentMenuName == videosMenuName)
        {
            PluginAgents.RemotePrefsAgent.SetInt(PrefNamesInt.UseAdPopupInterval.ToString(), 1);
        }
    }

    void HandleMenusContinue()
    {
        if (currentMenuName == videosMenuName)
        {
            PluginAgents.RemotePrefsAgent.SetInt(PrefNamesInt.UseAdPopupInterval.ToString(), 0);
        }
    }

    /// <summary>
    /// Example: start 10, duration 6; active at 15.9, inactive at 16.
    /// </summary>
    public bool CrashProtectionActive()
    {
        return invulStartTime > 0 && Time.time - invulStartTime < invulnerabilityDuration;
    }

    /// <summary>
    /// Baby needs the protection item defined and not yet bought; other difficulties need recording
    /// and no unlimited-chances purchase.
    /// </summary>
    public bool CanOfferProtection()
    {
        return ((GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Baby && 
               ProtectionInappDefined() && 
               !IsProtectingInappPurchased()) || 
               (GameSettings.Instance.levelSettings.GameDifficulty != GameDifficulty.Baby && 
               GameStateRecorder.Instance != null && 
               GameStateRecorder.Instance.RecordingEnabled && 
               !IsUnlimitedTimerRewindAvailable()));
    }

    /// <summary>
    /// More time is never offered in Baby, nor once it has been bought.
    /// </summary>
    public bool CanOfferMoreTime()
    {
        return GameSettings.Instance.levelSettings.GameDifficulty != GameDifficulty.Baby && !IsMoreTimeInappPurchased();
    }

    bool IsAsyncMultiplayerTournamentMode()
    {
        return GameSettings.Instance.levelSettings.GameplayType == GameplayType.AsyncMultiplayerTournament && 
               GameStateRecorder.Instance != null && 
               GameStateRecorder.Instance.RecordingEnabled;
    }

    bool IsInvincibleModeTimeRewindAvailable()
    {
        return GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Baby && 
               GameStateRecorder.Instance != null && 
               GameStateRecorder.Instance.RecordingEnabled;
    }

    bool IsFunModeTimeRewindAvailable()
    {
        // Paid Fun rewind works only for the second crash block (count 1) and only when the
        // protection item exists.
        return GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Fun && 
               GameStateRecorder.Instance != null && 
               GameStateRecorder.Instance.RecordingEnabled && 
               crashBlocksCount == 1 && 
               ProtectionInappDefined();
    }

    bool IsFreeTimeRewindAvailable()
    {
        // Free rewind is for the first crash in Fun or Kids, and only when no protection item is
        // defined.
        return (GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Fun || 
               GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Kids) && 
               (GameStateRecorder.Instance != null) &&
               GameStateRecorder.Instance.RecordingEnabled && 
               crashBlocksCount == 0 && 
               !ProtectionInappDefined();
    }

    bool IsUnlimitedTimerRewindAvailable()
    {
        return IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAP.IAPItemID.iap_unlimited_chances) && 
               GameStateRecorder.Instance != null && 
               GameStateRecorder.Instance.RecordingEnabled;
    }

    bool IsSecondChanceAvailable()
    {
        // First crash only. Baby needs the protection item bought; Fun and Kids need it only to be
        // defined.
        return crashBlocksCount == 0 && ProtectionInappDefined() && 
               ((GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Baby && 
                IsProtectingInappPurchased()) || 
                GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Fun || 
                GameSettings.Instance.levelSettings.GameDifficulty == GameDifficulty.Kids);
    }

    bool ProtectionInappDefined()
    {
        return IAP.StoreManager.Instance.InappDefined(iapProtectionName);
    }

    bool IsProtectingInappPurchased()
    {
        return IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(iapProtectionName);
    }

    bool IsMoreTimeInappPurchased()
    {
        return IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAP.IAPItemID.iap_more_time);
    }

    public bool UseAdPopupInterval()
    {
        // Converts the stored int pref with ParkingGame.Util.IntToBool.
        return ParkingGame.Util.IntToBool(PluginAgents.RemotePrefsAgent.GetInt(PrefNamesInt.UseAdPopupInterval.ToString()));
    }

    /// <summary>
    /// Each On* helper checks for subscribers before raising, so an event without listeners does
    /// nothing.
    /// </summary>
    void OnShouldGameEnd(CrashHandlingResult crashResult)
    {
        if (ShouldGameEnd != null)
        {
            ShouldGameEnd(crashResult);
        }
    }

    void OnInvulnerabilityStarted(float invulnerabilityTime)
    {
        if (InvulnerabilityStarted != null)
        {
            InvulnerabilityStarted(invulnerabilityTime);
        }
    }

    void OnInvulnerabilityCanceled()
    {
        if (InvulnerabilityCanceled != null)
        {
            InvulnerabilityCanceled();
        }
    }

    void OnCrashHandlingStarted()
    {
        if (CrashHandlingStarted != null)
        {
            CrashHandlingStarted();
        }
    }

    void OnCrashHandlingCanceled()
    {
        if (CrashHandlingCanceled != null)
        {
            CrashHandlingCanceled();
        }
    }
}
