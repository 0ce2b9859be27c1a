// Stand-in for the Unity engine: Time, advanced by the player loop in fixed steps (deterministic).
namespace UnityEngine
{
	public static class Time
	{
		internal static float frameDelta;
		internal static bool inFixedUpdate;

		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// The player loop advances this here, whereas Unity reads it from the wall clock.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : frameDelta; } }
		public static float unscaledDeltaTime { get; internal set; }

		internal static float levelLoadTime;
	}
}
