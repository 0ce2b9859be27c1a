// Stand-in for the Unity engine: Random (real maths).
using System;

namespace UnityEngine
{
	/// <summary>
	/// A xorshift128 generator whose state starts from Environment.TickCount, so each run differs
	/// until seed is set.
	/// </summary>
	public static class Random
	{
		private static int s_Seed;
		private static uint s_X;
		private static uint s_Y;
		private static uint s_Z;
		private static uint s_W;

		static Random()
		{
			seed = Environment.TickCount;
		}

		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_X = (uint)value;
				s_Y = s_X * 1812433253u + 1u;
				s_Z = s_Y * 1812433253u + 1u;
				s_W = s_Z * 1812433253u + 1u;
			}
		}

		private static uint NextUInt()
		{
			uint t = s_X ^ (s_X << 11);
			s_X = s_Y;
			s_Y = s_Z;
			s_Z = s_W;
			s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
			return s_W;
		}

		private static float NextFloat()
		{
			return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF;
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * NextFloat();
		}

		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (max > min)
			{
				return min + (int)(NextUInt() % (uint)(max - min));
			}
			return min - (int)(NextUInt() % (uint)(min - max));
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(1f - z * z);
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}
	}
}
