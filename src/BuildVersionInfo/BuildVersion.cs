using UnityEngine;

namespace BuildVersionInfo
{
	/// <summary>
	/// The version of this build: the text of the BuildVersion resource when the build ships one, else the
	/// application's version. Init logs it once at start.
	/// </summary>
	public class BuildVersion
	{
		private const string resourceName = "BuildVersion";

		private static BuildVersion instance;

		public static BuildVersion Instance {
			get {
				if (instance == null) {
					instance = new BuildVersion();
				}
				return instance;
			}
		}

		public void Init() {
			TextAsset versionFile = Resources.Load(resourceName) as TextAsset;
			Debug.Log("Build version: " + (versionFile != null ? versionFile.text.Trim() : Application.version));
		}
	}
}
