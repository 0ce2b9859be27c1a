/*
 * Serializable settings for an intro camera animation tool, saved under the asset name in
 * settingsAsset: the last selected animation and view, which interface sections to show, and the
 * animation values being edited.
 */
using System;
using UnityEngine;

namespace ParkingGame.IntroCameraAnimation
{
    [Serializable]
    public class IntroCameraAnimManagerSettings : ToolSettings
    {
        public static readonly string settingsAsset = "IntroCameraAnimManagerSettings.asset";
        public int lastSelectedAnim = 0;
        public string lastSelectedAnimView = String.Empty;
        public IntroAnimElementSwitches animSwitches;
        public IntroCameraAnimData introAnimationValues = new IntroCameraAnimData();

        [Serializable]
        public class IntroAnimElementSwitches
        {
            /// <summary>
            /// The default layout shows every section except the misc one.
            /// </summary>
            public bool showMisc = false;
            public bool mainPanel = true;
            public bool showSave = true;
            public bool showLoad = true;
            public bool showSettings = true;
        }
    }
}
