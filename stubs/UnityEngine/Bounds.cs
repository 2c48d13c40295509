// Stand-in for the Unity engine's Bounds: an axis-aligned box kept as centre and extents (half size); tests include the faces.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Grows the box to take in points or other boxes by rebuilding centre and extents from the new
	/// corners, and tests points and rays against the corners derived from them.
	/// </summary>
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		/// <summary>
		/// Here extents and size can only be read and SetMinMax is private, whereas Unity's Bounds
		/// lets both be set and exposes SetMinMax.
		/// </summary>
		public Vector3 extents { get { return m_Extents; } }
		public Vector3 size { get { return m_Extents * 2f; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			SetMinMax(new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
				new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		// Slab test. distance is where the ray enters the box; it is negative when the ray starts inside.
		public bool IntersectRay(Ray ray, out float distance)
		{
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			for (int axis = 0; axis < 3; axis++)
			{
				double oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
				double da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				double la = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
				double ha = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
				if (Math.Abs(da) < 1e-12)
				{
					if (oa < la || oa > ha)
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				double t1 = (la - oa) / da, t2 = (ha - oa) / da;
				if (t1 > t2)
				{
					double t = t1;
					t1 = t2;
					t2 = t;
				}
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			if (tmax < 0.0 || tmin > tmax)
			{
				distance = 0f;
				return false;
			}
			distance = (float)tmin;
			return true;
		}

		public override bool Equals(object other)
		{
			return other is Bounds b && m_Center.Equals(b.m_Center) && m_Extents.Equals(b.m_Extents);
		}

		public override int GetHashCode()
		{
			return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
		}
	}
}
