// Stand-in for the Unity engine's Mesh: vertex data kept in memory; normals and bounds are computed for real.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		int[] m_triangles = new int[0];
		Bounds m_bounds;

		// Arrays are copied in and out, as the engine does, so callers never share storage with the mesh.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				// Channels that no longer have one entry per vertex are dropped.
				if (m_normals.Length != m_vertices.Length)
				{
					m_normals = new Vector3[0];
				}
				if (m_uv.Length != m_vertices.Length)
				{
					m_uv = new Vector2[0];
				}
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = CheckLength(value, m_normals, "normals"); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = CheckLength(value, m_uv, "uv"); }
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set
			{
				int[] t = value == null ? new int[0] : value;
				// Bad data is refused with an error in the log, as the engine does, not thrown.
				if (t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				foreach (int i in t)
				{
					if (i < 0 || i >= m_vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				}
				m_triangles = (int[])t.Clone();
				RecalculateBounds();
			}
		}

		T[] CheckLength<T>(T[] value, T[] old, string what)
		{
			if (value == null || value.Length == 0)
			{
				return new T[0];
			}
			if (value.Length != m_vertices.Length)
			{
				Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return old;
			}
			return (T[])value.Clone();
		}

		// Only submesh 0 is kept: it is the whole triangle list.
		public int[] GetTriangles(int submesh)
		{
			if (submesh != 0)
			{
				Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
				return new int[0];
			}
			return (int[])m_triangles.Clone();
		}

		public Bounds bounds { get { return m_bounds; } }

		internal Mesh Copy()
		{
			// Arrays are only ever replaced, never written into, so sharing them is safe.
			Mesh copy = (Mesh)MemberwiseClone();
			copy.m_id = NextId();
			copy.name = name + " Instance";
			return copy;
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_triangles = new int[0];
			m_bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				m_bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_vertices[0];
			Vector3 max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			m_bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the sum of its faces' area-weighted normals, normalised.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			for (int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
				Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			m_normals = n;
		}

		// Reordering for the GPU cache changes no data seen from here.
		public void Optimize()
		{
		}
	}
}
