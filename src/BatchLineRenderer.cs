using System.Collections.Generic;
using UnityEngine;

// Builds one mesh of flat quads from line segments, so many lines draw in a single batch.
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BatchLineRenderer : MonoBehaviour
{
	public float m_lineWidth = 2f;
	// The lines lie in the plane with this normal: up for ground lines in world space, back for the
	// map's XY vector layers.
	public Vector3 m_normal = Vector3.up;

	private MeshFilter m_meshFilter;
	private MeshRenderer m_meshRenderer;
	private bool m_dirty;

	private List<Vector3> m_verts = new List<Vector3>();
	private List<Vector2> m_UVs = new List<Vector2>();
	private List<int> m_indices = new List<int>();

	void Awake()
	{
		m_meshFilter = GetComponent<MeshFilter>();
		m_meshRenderer = GetComponent<MeshRenderer>();
		m_meshFilter.mesh = new Mesh();
	}

	public void Clear()
	{
		m_verts.Clear();
		m_UVs.Clear();
		m_indices.Clear();
		m_dirty = true;
	}

	// The whole batch takes the colour of the last line added this way, as callers draw one colour
	// at a time.
	public void AddLine(Vector3 start, Vector3 end, Color color)
	{
		m_meshRenderer.material.color = color;
		Vector3 side = Side(end - start);
		AddQuad(start, end, side, side);
	}

	// prev is the point before start and next the point after end; the quad's ends are mitred
	// against those neighbours so joined segments leave no gaps.
	public void AddLine(Vector3 start, Vector3 end, Vector3 prev, Vector3 next)
	{
		Vector3 dir = end - start;
		AddQuad(start, end, Joint(dir, start - prev), Joint(dir, next - end));
	}

	private Vector3 Side(Vector3 dir)
	{
		return Vector3.Cross(m_normal, dir).normalized;
	}

	private Vector3 Joint(Vector3 dir, Vector3 other)
	{
		Vector3 side = Side(dir);
		if (other.sqrMagnitude < 0.000001f)
		{
			return side;
		}
		Vector3 mitre = (side + Side(other)).normalized;
		float cos = Vector3.Dot(mitre, side);
		// Sharp turns (over 120 degrees) fall back to a square end rather than a long spike.
		return (cos > 0.5f) ? mitre / cos : side;
	}

	private void AddQuad(Vector3 start, Vector3 end, Vector3 startSide, Vector3 endSide)
	{
		float halfWidth = m_lineWidth * 0.5f;
		int first = m_verts.Count;
		m_verts.Add(start - startSide * halfWidth);
		m_verts.Add(start + startSide * halfWidth);
		m_verts.Add(end - endSide * halfWidth);
		m_verts.Add(end + endSide * halfWidth);
		m_UVs.Add(new Vector2(0f, 0f));
		m_UVs.Add(new Vector2(1f, 0f));
		m_UVs.Add(new Vector2(0f, 1f));
		m_UVs.Add(new Vector2(1f, 1f));
		m_indices.Add(first);
		m_indices.Add(first + 2);
		m_indices.Add(first + 1);
		m_indices.Add(first + 1);
		m_indices.Add(first + 2);
		m_indices.Add(first + 3);
		m_dirty = true;
	}

	void LateUpdate()
	{
		if (!m_dirty)
		{
			return;
		}
		m_dirty = false;
		// Clearing first stops old triangles from indexing past a shorter vertex array.
		Mesh mesh = m_meshFilter.mesh;
		mesh.Clear();
		mesh.vertices = m_verts.ToArray();
		mesh.uv = m_UVs.ToArray();
		mesh.triangles = m_indices.ToArray();
	}
}
