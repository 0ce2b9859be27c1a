using UnityEngine;

/// EtceteraWrapper.cs is the common interface that is used across all
/// the different plugin types (Android, iOS, etc)

public static class EtceteraWrapper {
        /// <summary>
        /// Empty body, so calling it has no effect.
        /// </summary>
        public static void ShowActivityView() {
        }
	
	
	public static void HideActivityView() {
	}
}
