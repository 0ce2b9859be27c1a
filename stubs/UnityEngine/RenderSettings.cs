// Stand-in for the Unity engine: the scene's render settings, plain values.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}
}
