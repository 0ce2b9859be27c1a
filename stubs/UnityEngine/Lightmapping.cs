// Stand-in for the Unity engine: lightmap settings, plain values.
namespace UnityEngine
{
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
	}

	public sealed class LightmapData
	{
	}

	public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1 }
}
