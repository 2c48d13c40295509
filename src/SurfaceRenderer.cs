/*
 * Collects flat polygons into one mesh. AddPointsXY appends vertices, UVs, normals and offset
 * triangle indices and marks the mesh dirty. Update rebuilds the Mesh at most once per frame when
 * it is dirty. Clear empties the buffers and hides the renderer. A MeshRenderer and a MeshFilter
 * must be on the same object before Awake runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurfaceRenderer : MonoBehaviour
{

	private MeshRenderer m_meshRenderer;
	private MeshFilter m_meshFilter;

	private bool m_dirty;

	private List<Vector3> m_verts = new List<Vector3>();
	private List<Vector2> m_UVs = new List<Vector2>();
	private List<Vector3> m_normals = new List<Vector3>();

	private List<int> m_indices = new List<int>();

	public float m_textureScale = 1f;

	void Awake()
	{
		m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
		m_meshFilter = gameObject.GetComponent<MeshFilter>();

		m_meshFilter.mesh = new Mesh();
	}

	/// <summary>
	/// Changes the caller's list: an open polygon gets three points on its closing edge. Example:
	/// last (0,0) and first (4,0) add (1,0), (2,0) and (3,0), with z dropped to 0. An empty list
	/// throws.
	/// </summary>
	public void AddPointsXY(List<Vector3> points)
	{
		Vector3 last = points[points.Count - 1];

		if(points[0] != last)
		{
			points.Add(Vector2.Lerp(last, points[0], 0.25f));
			points.Add(Vector2.Lerp(last, points[0], 0.5f));
			points.Add(Vector2.Lerp(last, points[0], 0.75f));
		}

		Vector2[] uvPoints = new Vector2[points.Count];

		int verticeOffset = m_verts.Count;

		for(int i = 0; i < points.Count; ++i)
		{
			m_verts.Add(points[i]);
			uvPoints[i] = new Vector2(points[i].x, points[i].y); 
			m_UVs.Add(uvPoints[i] * m_textureScale);
			m_normals.Add(Vector3.back);
		}

		// Indices are shifted into the shared buffers. Example: with 10 vertices already stored,
		// triangle (0,1,2) becomes (10,11,12).
		int[] indices = PolygonTriangulator.Triangulate(uvPoints, 0);

		for(int i = 0; i < indices.Length; ++i)
		{
			m_indices.Add(indices[i] + verticeOffset);
		}		

		m_dirty = true;
	}

	void Update()
	{
		if(m_dirty)
		{
			// Clearing first stops the old triangle list from referring to vertices beyond a
			// shorter new vertex array while it is being assigned.
			m_meshFilter.mesh.Clear();
			
			m_meshFilter.mesh.vertices = m_verts.ToArray();
			m_meshFilter.mesh.uv = m_UVs.ToArray();
			m_meshFilter.mesh.normals = m_normals.ToArray();

			m_meshFilter.mesh.triangles = m_indices.ToArray();
			
			m_meshRenderer.enabled = (m_verts.Count > 0);
			
			m_dirty = false;
		}

	}

	public void Clear()
	{
		// The mesh itself is left intact and only hidden; the next AddPointsXY marks it dirty, and
		// Update then replaces it.
		m_dirty = false;

		m_meshRenderer.enabled = false;

		m_verts.Clear();
		m_UVs.Clear();
		m_indices.Clear();
		m_normals.Clear();
	}
}
