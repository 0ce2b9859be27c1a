/*****************************************************************************
 * Unity Plugin version 5.2.4
 *****************************************************************************/

using UnityEngine;

/// <summary>
/// Ad unit names exposed as read-only static properties. Each getter returns the same lowercase
/// string literal on every call, for passing as ad unit identifiers.
/// </summary>
public static class IronSourceAdUnits {
    public static  string REWARDED_VIDEO  { get { return "rewardedvideo";  } }
    public static  string INTERSTITIAL    { get { return "interstitial";   } }
    public static  string OFFERWALL       { get { return "offerwall";      } }
    public static  string BANNER          { get { return "banner";         } }	
}
