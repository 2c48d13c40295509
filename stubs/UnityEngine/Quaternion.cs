// Stand-in for the Unity engine's Quaternion: rotations with Unity's conventions (left-handed, degrees, Euler applied Z, then X, then Y).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Euler multiplies the three half-angle rotations as qy * qx * qz, and eulerAngles reads the
	/// angles back from the matching rotation matrix. LookRotation builds an orthonormal right, up
	/// and forward basis. FromBasis turns that basis into a quaternion, choosing its branch by the
	/// trace or the largest diagonal entry to keep the divisor away from zero, so the result is
	/// unit length when the basis is orthonormal. Rotating a vector assumes a unit quaternion, as
	/// Unity's does.
	/// </summary>
	public struct Quaternion
	{
		const double Deg2Rad = Math.PI / 180.0;
		const double Rad2Deg = 180.0 / Math.PI;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Euler angles in degrees, each in [0, 360), such that Euler(eulerAngles) gives this rotation back.
		public Vector3 eulerAngles
		{
			get
			{
				double qx = x, qy = y, qz = z, qw = w;
				double n = qx * qx + qy * qy + qz * qz + qw * qw;
				double s = n > 0.0 ? 2.0 / n : 0.0;
				double m00 = 1.0 - s * (qy * qy + qz * qz);
				double m02 = s * (qx * qz + qy * qw);
				double m10 = s * (qx * qy + qz * qw);
				double m11 = 1.0 - s * (qx * qx + qz * qz);
				double m12 = s * (qy * qz - qx * qw);
				double m20 = s * (qx * qz - qy * qw);
				double m22 = 1.0 - s * (qx * qx + qy * qy);
				double ex, ey, ez;
				// M = Ry * Rx * Rz gives m12 = -sin(ex); near +-90 degrees of pitch yaw and roll share an axis, and roll is put to 0.
				ex = Math.Asin(Math.Clamp(-m12, -1.0, 1.0));
				if (Math.Abs(m12) < 0.9999999)
				{
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				return new Vector3(Wrap360(ex * Rad2Deg), Wrap360(ey * Rad2Deg), Wrap360(ez * Rad2Deg));
			}
		}

		static float Wrap360(double degrees)
		{
			double d = degrees % 360.0;
			if (d < 0.0)
			{
				d += 360.0;
			}
			float f = (float)d;
			return f >= 360f ? 0f : f;
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Deg2Rad * 0.5, hy = y * Deg2Rad * 0.5, hz = z * Deg2Rad * 0.5;
			double sx = Math.Sin(hx), cx = Math.Cos(hx);
			double sy = Math.Sin(hy), cy = Math.Cos(hy);
			double sz = Math.Sin(hz), cz = Math.Cos(hz);
			// qy * qx * qz written out
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (len < 1e-6)
			{
				return identity;
			}
			double half = angle * Deg2Rad * 0.5;
			double s = Math.Sin(half) / len;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// The rotation whose forward (+z) is along forward and whose up (+y) leans towards upwards.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			double fx = forward.x, fy = forward.y, fz = forward.z;
			double fl = Math.Sqrt(fx * fx + fy * fy + fz * fz);
			// A zero forward quietly gives identity here; Unity also returns identity but logs
			// that the look rotation viewing vector is zero.
			if (fl < 1e-5)
			{
				return identity;
			}
			fx /= fl; fy /= fl; fz /= fl;
			// right = up x forward
			double rx = upwards.y * fz - upwards.z * fy;
			double ry = upwards.z * fx - upwards.x * fz;
			double rz = upwards.x * fy - upwards.y * fx;
			double rl = Math.Sqrt(rx * rx + ry * ry + rz * rz);
			if (rl < 1e-6)
			{
				// Up is parallel to forward: take the shortest turn from +z onto forward.
				return FromForward(fx, fy, fz);
			}
			rx /= rl; ry /= rl; rz /= rl;
			// up = forward x right
			double ux = fy * rz - fz * ry;
			double uy = fz * rx - fx * rz;
			double uz = fx * ry - fy * rx;
			return FromBasis(rx, ry, rz, ux, uy, uz, fx, fy, fz);
		}

		static Quaternion FromForward(double fx, double fy, double fz)
		{
			// axis = +z x f, cos = f.z
			double ax = -fy, ay = fx;
			double al = Math.Sqrt(ax * ax + ay * ay);
			if (al < 1e-9)
			{
				return fz > 0.0 ? identity : new Quaternion(0f, 1f, 0f, 0f);
			}
			double angle = Math.Acos(Math.Clamp(fz, -1.0, 1.0));
			double s = Math.Sin(angle * 0.5) / al;
			return new Quaternion((float)(ax * s), (float)(ay * s), 0f, (float)Math.Cos(angle * 0.5));
		}

		// Columns of the rotation matrix are the rotated x, y and z axes.
		static Quaternion FromBasis(double m00, double m10, double m20, double m01, double m11, double m21, double m02, double m12, double m22)
		{
			double trace = m00 + m11 + m22;
			double qx, qy, qz, qw;
			if (trace > 0.0)
			{
				double s = Math.Sqrt(trace + 1.0) * 2.0;
				qw = 0.25 * s;
				qx = (m21 - m12) / s;
				qy = (m02 - m20) / s;
				qz = (m10 - m01) / s;
			}
			else if (m00 > m11 && m00 > m22)
			{
				double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				qw = (m21 - m12) / s;
				qx = 0.25 * s;
				qy = (m01 + m10) / s;
				qz = (m02 + m20) / s;
			}
			else if (m11 > m22)
			{
				double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				qw = (m02 - m20) / s;
				qx = (m01 + m10) / s;
				qy = 0.25 * s;
				qz = (m12 + m21) / s;
			}
			else
			{
				double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				qw = (m10 - m01) / s;
				qx = (m02 + m20) / s;
				qy = (m12 + m21) / s;
				qz = 0.25 * s;
			}
			return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float n = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
			if (n <= 0f)
			{
				return rotation;
			}
			return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			// v' = v + 2w(q x v) + 2 q x (q x v)
			float tx = 2f * (rotation.y * point.z - rotation.z * point.y);
			float ty = 2f * (rotation.z * point.x - rotation.x * point.z);
			float tz = 2f * (rotation.x * point.y - rotation.y * point.x);
			return new Vector3(
				point.x + rotation.w * tx + rotation.y * tz - rotation.z * ty,
				point.y + rotation.w * ty + rotation.z * tx - rotation.x * tz,
				point.z + rotation.w * tz + rotation.x * ty - rotation.y * tx);
		}

		public override bool Equals(object other)
		{
			return other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
