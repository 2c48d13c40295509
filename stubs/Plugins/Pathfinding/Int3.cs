// Stand-in for the A* Pathfinding Project's Int3: a position held as whole thousandths of a unit.
using System;
using UnityEngine;

namespace Pathfinding
{
	public struct Int3
	{
		private const int Precision = 1000;

		public int x;
		public int y;
		public int z;

		public Int3(Vector3 position)
		{
			x = (int)Math.Round(position.x * Precision);
			y = (int)Math.Round(position.y * Precision);
			z = (int)Math.Round(position.z * Precision);
		}

		// In world units, so it is comparable with the graphs' connection costs.
		internal static double Distance(Int3 a, Int3 b)
		{
			double dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
			return Math.Sqrt(dx * dx + dy * dy + dz * dz) / Precision;
		}

		public static explicit operator Vector3(Int3 i)
		{
			return new Vector3((float)i.x / Precision, (float)i.y / Precision, (float)i.z / Precision);
		}
	}
}
