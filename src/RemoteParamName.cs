/// <summary>
/// Names of the remote config parameters; a parameter's key is the member's name.
/// </summary>
public enum RemoteParamName
{
	MORE_TIME_IAP_INCREASE,
	CRASH_AD_POPUP_INTERVAL,
	CRASH_CONTINUE_TIME_BONUS,
	END_GAME_BUY_NEXT_VEHICLE_POPUP_INTERVAL,
	GAME_CONFIG_TIME_LIMIT_MULTIPLAYER,
	GAME_MODE_BUTTONS_ORDER,
	GAME_PROTECTION_POPUP_INTERVAL,
	VIDEO_AD_ITEM_COUNT_
}
