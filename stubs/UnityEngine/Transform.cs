// Stand-in for the Unity engine's Transform: the parent/child tree and local position, rotation and scale, with world values computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World values are recomputed up the parent chain on every read, and their setters solve back
	/// for the local ones, so each call on a deep tree walks all its parents.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// Per-axis product of the scales up the tree (exact when no parent is both rotated and unevenly scaled).
		public Vector3 lossyScale
		{
			get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
			return m_parent != null ? m_parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_parent != null ? m_parent.InverseTransformPoint(position) : position;
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Divide(p.x, m_localScale.x), Divide(p.y, m_localScale.y), Divide(p.z, m_localScale.z));
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			return InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero);
		}

		static float Divide(float a, float b)
		{
			return b != 0f ? a / b : 0f;
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis);
			rotation = q * rotation;
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get { return m_parent != null ? m_parent.root : this; }
		}

		// The world placement is kept, as the engine does.
		void SetParent(Transform parent)
		{
			if (parent == m_parent)
			{
				return;
			}
			for (Transform t = parent; t != null; t = t.m_parent)
			{
				if (t == this)
				{
					Debug.LogError("Can't make '" + name + "' a child of itself or of its children.");
					return;
				}
			}
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			GameObject go = gameObject;
			bool was = go.activeInHierarchy;
			Attach(parent);
			position = p;
			rotation = r;
			Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
			m_localScale = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
			// Under an asset a live object becomes part of that asset, and the other way round.
			bool asset = parent != null && parent.gameObject.m_asset;
			if (asset != go.m_asset)
			{
				if (asset && was)
				{
					go.Deactivate();
				}
				go.SetAsset(asset);
				if (asset)
				{
					return;
				}
			}
			go.ActiveChanged(was);
		}

		// Links without keeping the world placement or sending anything.
		internal void Attach(Transform parent)
		{
			m_parent?.m_children.Remove(this);
			m_parent = parent;
			parent?.m_children.Add(this);
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		// A name, or a path of names separated by '/', below this transform.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			// The children are copied before the walk, so a foreach that reparents or removes
			// children still visits each child that was there at its start once; Unity's
			// enumerator reads the live list by index and can skip one.
			return m_children.ToArray().GetEnumerator();
		}
	}
}
