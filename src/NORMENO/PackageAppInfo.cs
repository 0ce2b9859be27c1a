/*
 * Component holding package and version fields, with the last update time stored as a long.
 */
using UnityEngine;

namespace NORMENO
{
	public class PackageAppInfo : MonoBehaviour
	{
		public string versionName;
		public string versionCode;
		public string packageName;
		public string sharedUserId;
		public string sharedUserLabel;
		public long lastUpdateTime;
	}
}
