// Stand-in for the Unity engine: quality settings, plain values with Unity's default level names.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int level = 3;

		public static string[] names { get { return (string[])levelNames.Clone(); } }
		public static float lodBias { get; set; } = 1f;

		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, levelNames.Length - 1); }
	}
}
