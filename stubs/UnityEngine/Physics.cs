// Stand-in for the Unity engine's colliders and Physics queries: box and sphere shapes placed by their transforms, with ray and sphere queries computed for real; nothing is simulated (no forces, no trigger or collision messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Queries gather enabled colliders on active objects whose layer bit is set in the mask, test
	/// each shape in turn and, for Raycast, keep the nearest hit. A Collider subclass other than
	/// box or sphere never hits. RaycastHit holds only point, distance and collider, fewer fields
	/// than Unity's, which also gives the surface normal.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		internal static readonly List<Collider> s_colliders = new List<Collider>();

		public bool enabled = true;
		public bool isTrigger;

		public Collider()
		{
			s_colliders.Add(this);
		}

		internal bool Live { get { return enabled && gameObject.activeInHierarchy; } }

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// Along the ray from its origin; a ray that starts inside the shape does not hit it, as in the
		// engine.
		internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return false;
		}

		internal virtual bool OverlapsSphere(Vector3 position, float radius)
		{
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Intersect(ray, maxDistance, out hitInfo) && enabled;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 w = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
					max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		// Slab test in the box's space; the ray parameter there equals world distance because the
		// direction is carried over unnormalised.
		internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = center - size * 0.5f;
			Vector3 hi = center + size * 0.5f;
			float tNear = float.MinValue, tFar = float.MaxValue;
			for (int a = 0; a < 3; a++)
			{
				float oa = a == 0 ? o.x : (a == 1 ? o.y : o.z);
				float da = a == 0 ? d.x : (a == 1 ? d.y : d.z);
				float la = a == 0 ? lo.x : (a == 1 ? lo.y : lo.z);
				float ha = a == 0 ? hi.x : (a == 1 ? hi.y : hi.z);
				if (Math.Abs(da) < 1e-12f)
				{
					if (oa < la || oa > ha)
					{
						return false;
					}
					continue;
				}
				float t1 = (la - oa) / da, t2 = (ha - oa) / da;
				tNear = Math.Max(tNear, Math.Min(t1, t2));
				tFar = Math.Min(tFar, Math.Max(t1, t2));
				if (tNear > tFar)
				{
					return false;
				}
			}
			// A ray parallel to every face is inside the box or missed it above.
			if (tNear == float.MinValue || tNear < 0f || tNear > maxDistance)
			{
				return false;
			}
			hit.distance = tNear;
			hit.point = ray.origin + ray.direction * tNear;
			hit.collider = this;
			return true;
		}

		internal override bool OverlapsSphere(Vector3 position, float radius)
		{
			Vector3 p = transform.InverseTransformPoint(position);
			Vector3 lo = center - size * 0.5f;
			Vector3 hi = center + size * 0.5f;
			Vector3 c = new Vector3(Math.Min(Math.Max(p.x, lo.x), hi.x), Math.Min(Math.Max(p.y, lo.y), hi.y), Math.Min(Math.Max(p.z, lo.z), hi.z));
			return (transform.TransformPoint(c) - position).sqrMagnitude <= radius * radius;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }
		}

		internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction);
			float k = Vector3.Dot(m, m) - r * r;
			float disc = b * b - k;
			if (k <= 0f || b > 0f || disc < 0f)
			{
				return false;
			}
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f || t > maxDistance)
			{
				return false;
			}
			hit.distance = t;
			hit.point = ray.origin + ray.direction * t;
			hit.collider = this;
			return true;
		}

		internal override bool OverlapsSphere(Vector3 position, float radius)
		{
			float reach = radius + WorldRadius;
			return (WorldCenter - position).sqrMagnitude <= reach * reach;
		}
	}

	public static class Physics
	{
		static List<Collider> LiveColliders(int layerMask)
		{
			List<Collider> live = new List<Collider>();
			Collider.s_colliders.RemoveAll(c => c == null);
			foreach (Collider c in Collider.s_colliders)
			{
				if (c.Live && ((1 << c.gameObject.layer) & layerMask) != 0)
				{
					live.Add(c);
				}
			}
			return live;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in LiveColliders(layerMask))
			{
				RaycastHit hit;
				if (c.Intersect(ray, distance, out hit) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> hits = new List<Collider>();
			foreach (Collider c in LiveColliders(layerMask))
			{
				if (c.OverlapsSphere(position, radius))
				{
					hits.Add(c);
				}
			}
			return hits.ToArray();
		}
	}
}
