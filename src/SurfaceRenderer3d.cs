/*
 * Builds a flat surface mesh in the XY plane, with an optional side wall set down along Z by
 * m_surfaceDepth, on two child mesh objects named Top and Side. Add calls only append to the
 * vertex, UV and index lists and mark the surface dirty. Update then copies the lists into both
 * meshes, so many outlines added in one frame cost a single rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SurfaceRenderer3d : MonoBehaviour
{
	public float			m_surfaceDepth;
	public GameObject		m_topRenderer;
	public GameObject		m_sideRenderer;
	private MeshRenderer	m_topMeshRenderer;
	private MeshFilter		m_topMeshFilter;
	private MeshRenderer	m_sideMeshRenderer;
	private MeshFilter		m_sideMeshFilter;
	private bool			m_dirty;
	public float			m_topTextureScale = 1.0f;
	public float			m_sideTextureScale = 1.0f;
	public float			m_sideBaseOffset = 1.0f;

	private List<Vector3>	m_topVerts = new List<Vector3>();
	private List<Vector2>	m_topUVs = new List<Vector2>();
	private List<Vector3>	m_topNormals = new List<Vector3>();
	private List<int>		m_topIndices = new List<int>();
	private List<Vector3>	m_sideVerts = new List<Vector3>();
	private List<Vector2>	m_sideUVs = new List<Vector2>();
	private List<Vector3>	m_sideNormals = new List<Vector3>();
	private List<int>		m_sideIndices = new List<int>();
	private Vector3			m_tangent = Vector3.forward;

	private void Awake()
	{
		if(m_topRenderer == null)
		{
			m_topRenderer = GameObjectUtils.FindChildGameObject( transform, "Top" );
		}
		if(m_sideRenderer == null)
		{
			m_sideRenderer = GameObjectUtils.FindChildGameObject( transform, "Side" );
		}
		if(m_topRenderer != null)
		{
			m_topMeshRenderer = m_topRenderer.GetComponent<MeshRenderer>();
			m_topMeshFilter = m_topRenderer.GetComponent<MeshFilter>();
			m_topMeshFilter.mesh = new Mesh();
		}
		else
		{
			Debug.LogError("Expected an object called \"Top\" or a reference setup for top renderer");
		}
		if(m_sideRenderer != null)
		{
			m_sideMeshRenderer = m_sideRenderer.GetComponent<MeshRenderer>();
			m_sideMeshFilter = m_sideRenderer.GetComponent<MeshFilter>();
			m_sideMeshFilter.mesh = new Mesh();
		}
		else
		{
			Debug.LogError("Expected an object called \"Side\" or a reference setup for side renderer");
		}
	}

	public void AddPointsXY(List<Vector3> points, bool renderSides = true)
	{
		// TessellatePoints inserts points into the caller's list, so the top and the sides share
		// the subdivided outline, and the caller sees the extra points afterwards.
		TessellatePoints( points );
		AddTopPoints( points );
		if(m_surfaceDepth != 0.0f && renderSides == true)
		{
			AddSidePoints( points );
		}
	}

	public void AddGridXY(Vector3 tl, Vector3 br, int divs = 0)
	{
		// divs counts interior splits per axis: divs 0 gives one cell over the whole rectangle,
		// and divs 2 gives a 3 by 3 grid of cells, each a third of the size.
		float step = 1.0f / (divs + 1);
		Vector3 cellSize = (br - tl) * step;
		for(int ix = 0; ix <= divs; ix++)
		{
			for(int iy = 0; iy <= divs; iy++)
			{
				AddQuadXY( new Vector3( Mathf.Lerp(tl.x, br.x, ix * step), Mathf.Lerp(tl.y, br.y, iy * step) ), cellSize );
			}
		}
		m_dirty = true;
	}

	private void AddQuadXY(Vector3 tl, Vector2 size)
	{
		// Six unshared vertices make two triangles; the Vector2 corners drop Z, so grid quads sit
		// at Z 0.
		AddPointXY( tl );
		AddPointXY( new Vector2(tl.x, tl.y + size.y) );
		AddPointXY( new Vector2(tl.x + size.x, tl.y) );
		AddPointXY( new Vector2(tl.x, tl.y + size.y) );
		AddPointXY( new Vector2(tl.x + size.x, tl.y + size.y) );
		AddPointXY( new Vector2(tl.x + size.x, tl.y) );
	}

	private void AddPointXY(Vector2 point)
	{
		// Each vertex gets its own index, and its UV is its XY position times m_topTextureScale.
		m_topVerts.Add( point );
		m_topUVs.Add( point * m_topTextureScale );
		m_topNormals.Add( Vector3.back );
		m_topIndices.Add( m_topVerts.Count - 1 );
	}

	private void AddTopPoints(List<Vector3> points)
	{
		Vector2[] points2d = new Vector2[points.Count];
		int baseIndex = m_topVerts.Count;
		for(int i = 0; i < points.Count; i++)
		{
			m_topVerts.Add( points[i] );
			points2d[i] = new Vector2( points[i].x, points[i].y );
			m_topUVs.Add( points2d[i] * m_topTextureScale );
			m_topNormals.Add( Vector3.back );
		}
		// The triangulator indexes points2d from zero, so baseIndex shifts those indices onto the
		// vertices just appended after earlier outlines.
		int[] indices = PolygonTriangulator.Triangulate( points2d, 0 );
		for(int i = 0; i < indices.Length; i++)
		{
			m_topIndices.Add( indices[i] + baseIndex );
		}
		m_dirty = true;
	}

	private void AddSidePoints(List<Vector3> points)
	{
		int count = points.Count;
		// Side vertices are laid out as count + 1 top-edge vertices followed by count + 1
		// bottom-edge vertices, the last of each repeating the first point. The index loop below
		// relies on that layout.
		int baseIndex = m_sideVerts.Count;
		Vector3 depthOffset = new Vector3( 0.0f, 0.0f, m_surfaceDepth );
		
		// Top edge of the side strip.
		Vector2 uv = new Vector2( 0.0f, 1.0f );
		Vector3 prevPoint = points[0];
		for(int i = 0; i <= count; i++)
		{
			Vector3 point = points[i % count];
			// U grows with the distance walked along the outline; for a unit square at scale 1 the
			// five top-edge vertices get U of 0 to 4, and V is 1 here and 0 on the bottom edge.
			uv.x += (point - prevPoint).magnitude * m_sideTextureScale;
			prevPoint = point;
			m_sideVerts.Add( point );
			m_sideUVs.Add( uv );
		}
		
		// Bottom edge of the side strip, pushed out along the corner bisectors.
		uv = new Vector2( 0.0f, 0.0f );
		prevPoint = points[0];
		for(int i = 0; i <= count; i++)
		{
			// The outline is closed, so neighbours wrap around and every point, the repeated
			// first point included, is pushed out along its corner bisector.
			Vector3 point = points[i % count];
			Vector3 inDir = point - points[(i + count - 1) % count];
			Vector3 outDir = points[(i + 1) % count] - point;
			Vector3 bisector = inDir.normalized + outDir.normalized;
			// The sum of the two unit edge directions runs along the outline at this corner.
			// Crossing it with m_tangent, the Z axis, turns it a quarter turn within the XY plane.
			Vector3 perpendicular = Vector3.Cross( bisector, m_tangent );
			Vector3 offset = perpendicular.normalized * m_sideBaseOffset;
			Vector3 basePoint = point + depthOffset;
			m_sideVerts.Add( basePoint + offset );
			uv.x += (point - prevPoint).magnitude * m_sideTextureScale;
			prevPoint = point;
			m_sideUVs.Add( uv );
		}
		
		for(int i = 0; i < count; i++)
		{
			// The repeated first point closes the strip, joining the last point back to the first.
			int next = i + 1;
			// Adding row steps from a top vertex to the one below it. With four points, the top
			// vertices are 0 to 4 and the bottom ones 5 to 9, and the first quad uses 0, 1, 5 and
			// 1, 6, 5.
			int row = count + 1;
			m_sideIndices.Add( baseIndex + i );
			m_sideIndices.Add( baseIndex + next );
			m_sideIndices.Add( baseIndex + i + row );
			m_sideIndices.Add( baseIndex + next );
			m_sideIndices.Add( baseIndex + next + row );
			m_sideIndices.Add( baseIndex + i + row );
		}
		m_dirty = true;
	}

	private void TessellatePoints(List<Vector3> points)
	{
		int count = points.Count;
		double totalSqrLength = 0.0;
		for(int i = 0; i < count; i++)
		{
			int next = MathUtils.Wrap( i + 1, 0, count - 1 );
			Vector2 start = points[i];
			Vector2 end = points[next];
			totalSqrLength += (end - start).sqrMagnitude;
		}
		float averageSqrLength = Convert.ToSingle( totalSqrLength / count );
		
		// Split any edge longer than the average.
		for(int i = 0; i < count; i++)
		{
			int next = MathUtils.Wrap( i + 1, 0, count - 1 );
			Vector2 start = points[i];
			Vector2 end = points[next];
			if((end - start).sqrMagnitude > averageSqrLength)
			{
				// With a mean of 4 and a squared edge length of 16, this gives 3 extra points at Z
				// 0 and four equal parts. Each new part has a squared length of 1, so the loop,
				// which walks on into them, leaves them whole.
				int extraPoints = Mathf.FloorToInt( (end - start).sqrMagnitude / averageSqrLength ) - 1;
				if(extraPoints > 0)
				{
					float step = 1.0f / (extraPoints + 1);
					for(int s = 1; s <= extraPoints; s++)
					{
						Vector2 point = Vector2.Lerp( start, end, step * s );
						points.Insert( next++, point );
					}
					count += extraPoints;
				}
			}
		}
	}

	private void Update()
	{
		if(m_dirty == true)
		{
			if(m_topMeshFilter != null)
			{
				m_topMeshFilter.mesh.Clear();
				m_topMeshFilter.mesh.vertices = m_topVerts.ToArray();
				m_topMeshFilter.mesh.uv = m_topUVs.ToArray();
				m_topMeshFilter.mesh.normals = m_topNormals.ToArray();
				m_topMeshFilter.mesh.triangles = m_topIndices.ToArray();
				// Top normals are supplied per vertex, while the side normals below are
				// recalculated from the triangles; each renderer is shown only when it has
				// vertices.
				m_topMeshRenderer.enabled = m_topVerts.Count > 0;
			}
			if(m_sideMeshFilter != null)
			{
				m_sideMeshFilter.mesh.Clear();
				m_sideMeshFilter.mesh.vertices = m_sideVerts.ToArray();
				m_sideMeshFilter.mesh.uv = m_sideUVs.ToArray();
				m_sideMeshFilter.mesh.triangles = m_sideIndices.ToArray();
				m_sideMeshFilter.mesh.RecalculateNormals();
				m_sideMeshFilter.mesh.RecalculateBounds();
				m_sideMeshFilter.mesh.Optimize();
				m_sideMeshRenderer.enabled = m_sideVerts.Count > 0;
			}
			m_dirty = false;
		}
	}

	public void Clear()
	{
		// The meshes keep their old data until the next Add marks the surface dirty, and hiding
		// the renderers stops that data showing. Both renderers must have been found in Awake.
		m_dirty = false;
		m_topMeshRenderer.enabled = false;
		m_topVerts.Clear();
		m_topUVs.Clear();
		m_topIndices.Clear();
		m_topNormals.Clear();
		m_sideMeshRenderer.enabled = false;
		m_sideVerts.Clear();
		m_sideUVs.Clear();
		m_sideIndices.Clear();
		m_sideNormals.Clear();
	}

	public Material sideMaterial
	{
		get
		{
			return m_sideMeshRenderer != null ? m_sideMeshRenderer.material : null;
		}
	}

	public Material topMaterial
	{
		get
		{
			return m_topMeshRenderer != null ? m_topMeshRenderer.material : null;
		}
		set
		{
			if(m_topMeshRenderer != null)
			{
				m_topMeshRenderer.material = value;
			}
		}
	}
}
