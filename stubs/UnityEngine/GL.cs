// Stand-in for the Unity engine: GL state, plain values; nothing is drawn.
namespace UnityEngine
{
	public static class GL
	{
		public static bool invertCulling { get; set; }
	}
}
