// Stand-in for the Unity engine's Matrix4x4: a 4x4 transform matrix, built from translation, rotation and scale.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		// Rows of the upper 3x4 part; the bottom row of a TRS matrix is always (0, 0, 0, 1).
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0f, 0f);
			Vector3 y = q * new Vector3(0f, s.y, 0f);
			Vector3 z = q * new Vector3(0f, 0f, s.z);
			m00 = x.x; m01 = y.x; m02 = z.x; m03 = pos.x;
			m10 = x.y; m11 = y.y; m12 = z.y; m13 = pos.y;
			m20 = x.z; m21 = y.z; m22 = z.z; m23 = pos.z;
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return MultiplyVector(p) + new Vector3(m03, m13, m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
		}
	}
}
