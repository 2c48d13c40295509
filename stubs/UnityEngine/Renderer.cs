// Stand-in for the Unity engine's renderers and MeshFilter: enabled flag, a material (copied for the renderer on first read, as the engine does) and the mesh; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_material;
		// Id of the renderer that made m_material its own copy: a copied renderer does not own it.
		int m_owner;

		public bool enabled = true;

		// Reading material gives this renderer its own copy, so changing it leaves a shared one alone;
		// a renderer without art gets a blank material.
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = new Material(Shader.Find("Diffuse"));
				}
				else if (m_owner != GetInstanceID())
				{
					Material copy = new Material(m_material);
					copy.name = m_material.name + " (Instance)";
					m_material = copy;
				}
				m_owner = GetInstanceID();
				return m_material;
			}
			set
			{
				m_material = value;
				m_owner = 0;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
	}

	public class MeshFilter : Component
	{
		Mesh m_sharedMesh;
		int m_owner;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set
			{
				m_sharedMesh = value;
				m_owner = 0;
			}
		}

		// As with materials, reading mesh gives this filter its own copy of a shared mesh.
		public Mesh mesh
		{
			get
			{
				if (m_sharedMesh == null)
				{
					m_sharedMesh = new Mesh();
				}
				else if (m_owner != GetInstanceID())
				{
					m_sharedMesh = m_sharedMesh.Copy();
				}
				m_owner = GetInstanceID();
				return m_sharedMesh;
			}
			set
			{
				m_sharedMesh = value;
				m_owner = GetInstanceID();
			}
		}
	}
}
