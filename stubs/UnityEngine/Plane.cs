// Stand-in for the Unity engine's Plane: a unit normal and distance from the origin, with ray casts against it.
using System.Globalization;

namespace UnityEngine
{
	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = Vector3.Normalize(inNormal);
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		// enter is the distance along the ray to the plane; it is negative when the plane is behind the ray, which then misses.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(normal:{0}, distance:{1:F1})", m_Normal, m_Distance);
		}
	}
}
