// Stand-in for the Infinario analytics SDK: timestamp helpers.
using System;

namespace Infinario
{
	public static class Utils
	{
		/// <summary>
		/// False for NaN and the infinities, which mark a timestamp as not given.
		/// </summary>
		public static bool IsDoubleDefined(double value)
		{
			return !double.IsNaN(value) && !double.IsInfinity(value);
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC, with fractions.
		/// </summary>
		public static double GetCurrentTimestamp()
		{
			return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}
}
