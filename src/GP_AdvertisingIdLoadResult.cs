/*
 * Load result holding an advertising id and a limit-ad-tracking flag.
 */
using UnityEngine;

public class GP_AdvertisingIdLoadResult : AN_Result {

    public string id = string.Empty;
    public bool isLimitAdTrackingEnabled;

    public GP_AdvertisingIdLoadResult (bool IsResultSucceeded) : base(IsResultSucceeded) {
    
    }

}
