/*
 * Produces a per-difficulty copy of a level's settings with its time adjusted. A lazily created
 * singleton subscribes to store purchase events on first use. ModifySettings copies the fields,
 * chooses a multiplier from the difficulty, and writes a whole, positive default time limit into
 * the level parameters. It then scales the target time further by a remotely configured bonus when
 * the more-time item is owned.
 */
using System.Collections.Generic;
using IAP;
using ParkingGame;
using ParkingGame.Levels;
using UnityEngine;

public class LevelSettingsModifierManager
{
    private string iapMoreTimeName = "iap_more_time";

    private float modeTimeMultiplier;

    public float kidsTimeMultiplier = 2;
    public float funTimeMultiplier = 1.25f;
    public float babyTimeMultiplier = -4;

    private static LevelSettingsModifierManager instance;
    public static LevelSettingsModifierManager Instance
    {
        get
        {
            if (instance == null)
                instance = new LevelSettingsModifierManager();
            return instance;
        }
    }

    private LevelSettingsModifierManager()
    {
        StoreManager.Instance.InAppPurchuaseSuccess += HandleInAppPurchuaseSuccess;
    }

    void HandleInAppPurchuaseSuccess(string obj)
    {
    }

    public LevelSettings ModifySettings(LevelSettings settings, GameDifficulty mode)
    {
        InitMultiplier(mode);

        LevelSettings ret = new LevelSettings();
        ret.LevelName = settings.LevelName;
        if(settings.LevelParameters != null)
            ret.LevelParameters = new Dictionary<object, object>(settings.LevelParameters);
        ret.TargetTime = settings.TargetTime;
        ret.EnableIntroCameraAnim = settings.EnableIntroCameraAnim;
        ret.LastSelectedIntroCameraAnimation = settings.LastSelectedIntroCameraAnimation;
        ret.EnableOverwriteCameraAnimData = settings.EnableOverwriteCameraAnimData;
        ret.PitchAngleStart = settings.PitchAngleStart;
        ret.YawAngleStart = settings.YawAngleStart;
        ret.DistanceStart = settings.DistanceStart;
        ret.TargetOffsetStart = settings.TargetOffsetStart;

        if (ret.LevelParameters == null)
        {
            ret.LevelParameters = new Dictionary<object, object>();
        }

        // Abs and Ceil make the limit whole and positive; for example, TargetTime 30 in Baby mode
        // gives 30 × -4 = -120, which is stored as 120.
        ret.LevelParameters[LevelSettingsParameters.DefaultTimeLimit] = Mathf.Abs(Mathf.Ceil(ret.TargetTime * modeTimeMultiplier));

        float buyMoreTimeMultiplier = 1;
        if (StoreManager.Instance.ItemOrDependenciesPurchaseCheck(iapMoreTimeName))
        {
            buyMoreTimeMultiplier = GetIAPTimeMultiplier();
        }
        // Truncation to int happens before the purchase bonus and Ceil after it; for example, 30
        // in Fun mode gives 37.5, truncated to 37, while the default limit above is 38. With the
        // bonus at its 0.5 default, Normal mode turns 30 into 45.
        ret.TargetTime = Mathf.Ceil(((int)(ret.TargetTime*modeTimeMultiplier))*buyMoreTimeMultiplier);
        return ret;
    }

    public float GetIAPTimeMultiplier()
    {
        // The remote value is an increase fraction with 0.5 as its default, so the multiplier is
        // 1.5 unless the remote value overrides it.
        return 1 + PluginManagerUtil.GetRemoteParameterFloat( RemoteParamName.MORE_TIME_IAP_INCREASE, 0.5f);
    }

    private void InitMultiplier(GameDifficulty mode)
    {
        // A mode that is not listed keeps the multiplier from the previous call, or 0 on the very
        // first call.
        switch (mode)
        {
            case GameDifficulty.Normal:
                modeTimeMultiplier = 1;
                break;
            case GameDifficulty.Kids:
                modeTimeMultiplier = kidsTimeMultiplier;
                break;
            case GameDifficulty.Fun:
                modeTimeMultiplier = funTimeMultiplier;
                break;
            case GameDifficulty.Baby:
                modeTimeMultiplier = babyTimeMultiplier;
                break;
        }
    }
}
