// Stand-in for the Unity engine: system information, taken from this machine (the host may set other values).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
		public static string graphicsDeviceVersion { get; set; } = "Null Device";
	}
}
