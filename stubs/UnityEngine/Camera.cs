// Stand-in for the Unity engine's Camera: holds the view settings and projects points and rays for real from its transform and the Screen size; draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> s_cameras = new List<Camera>();

		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask = -1;

		public Camera()
		{
			s_cameras.Add(this);
		}

		// Cameras on live, active objects, in creation order; destroyed ones are dropped as found.
		static List<Camera> Live()
		{
			List<Camera> live = new List<Camera>();
			s_cameras.RemoveAll(c => c == null);
			foreach (Camera c in s_cameras)
			{
				if (c.enabled && c.gameObject.activeInHierarchy)
				{
					live.Add(c);
				}
			}
			return live;
		}

		public static Camera main
		{
			get
			{
				List<Camera> live = Live();
				foreach (Camera c in live)
				{
					if (c.gameObject.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				// Untagged scenes still get a view rather than null.
				return live.Count > 0 ? live[0] : null;
			}
		}

		public static Camera[] allCameras { get { return Live().ToArray(); } }

		public float aspect
		{
			get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
		}

		// Half extents of the view at distance 1 (perspective) or of the box (orthographic).
		void HalfExtents(out float hx, out float hy)
		{
			hy = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
			hx = hy * aspect;
		}

		Vector3 ToLocal(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			float hx, hy;
			HalfExtents(out hx, out hy);
			Vector3 p = ToLocal(position);
			float d = orthographic ? 1f : p.z;
			return new Vector3(0.5f + 0.5f * p.x / (hx * d), 0.5f + 0.5f * p.y / (hy * d), p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hx, hy;
			HalfExtents(out hx, out hy);
			float d = orthographic ? 1f : position.z;
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * hx * d, (position.y - 0.5f) * 2f * hy * d, position.z);
			return transform.position + transform.rotation * p;
		}

		// The view fills the whole screen.
		static Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		static Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// Rays start on the near plane, as the engine's do.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
