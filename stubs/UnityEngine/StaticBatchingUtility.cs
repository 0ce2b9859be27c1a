// Stand-in for the Unity engine: static batching, which changes nothing here as nothing is drawn.
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
