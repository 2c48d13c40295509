// Stand-in for the Unity engine's Random: one seeded xorshift128 stream; int Range excludes max, float Range includes it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_seed;
		static uint s_x, s_y, s_z, s_w;

		static Random()
		{
			seed = Environment.TickCount;
		}

		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_x = (uint)value;
				s_y = s_x * 1812433253u + 1u;
				s_z = s_y * 1812433253u + 1u;
				s_w = s_z * 1812433253u + 1u;
			}
		}

		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// Uniform in [0, 1], both ends included.
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min when min == max; [min, max) when max > min; (max, min] when max < min.
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (max > min)
			{
				return (int)(min + (long)(Next() % (uint)((long)max - min)));
			}
			return (int)(min - (long)(Next() % (uint)((long)min - max)));
		}
	}
}
