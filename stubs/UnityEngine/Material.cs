// Stand-in for the Unity engine's Material and Shader: named shaders and per-material properties held in memory; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		// One shader object per name, so materials made from the same name compare equal.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		int m_renderQueue = -1;

		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
			m_colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			m_renderQueue = source.m_renderQueue;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			name = source.name;
		}

		// Unset, the queue is the engine's default geometry queue.
		public int renderQueue
		{
			get { return m_renderQueue >= 0 ? m_renderQueue : 2000; }
			set { m_renderQueue = value; }
		}

		public Color color
		{
			get
			{
				Color c;
				return m_colors.TryGetValue("_Color", out c) ? c : new Color(0f, 0f, 0f, 0f);
			}
			set { m_colors["_Color"] = value; }
		}

		public void SetColor(string propertyName, Color color)
		{
			m_colors[propertyName] = color;
		}
	}
}
