// Stands in for Unity's math and value types (part of the UnityEngine stand-in).
// Only the members that src/ uses, with the behaviour Unity documents for them.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public float sqrMagnitude {
			get { return x * x + y * y; }
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y); }
		}
	}

	public struct Vector3 {
		// Unity's tolerance: vectors whose difference is shorter than 1e-5 are equal.
		const float kEpsilon = 1e-5f;
		const float kSqrEpsilon = kEpsilon * kEpsilon;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public float sqrMagnitude {
			get { return x * x + y * y + z * z; }
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		// A vector too short to normalize becomes zero.
		public Vector3 normalized {
			get {
				float mag = magnitude;
				if (mag > kEpsilon) {
					return new Vector3(x / mag, y / mag, z / mag);
				}
				return zero;
			}
		}

		public void Normalize() {
			this = normalized;
		}

		// Multiplies this vector component-wise by scale.
		public void Scale(Vector3 scale) {
			x *= scale.x;
			y *= scale.y;
			z *= scale.z;
		}

		// Component-wise product.
		public static Vector3 Scale(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		public static float SqrMagnitude(Vector3 a) {
			return a.x * a.x + a.y * a.y + a.z * a.z;
		}

		// Unsigned angle in degrees (0..180) between two vectors; 0 if either is (nearly) zero.
		public static float Angle(Vector3 from, Vector3 to) {
			double denominator = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < 1e-15) {
				return 0f;
			}
			double cos = Dot(from, to) / denominator;
			if (cos > 1.0) {
				cos = 1.0;
			} else if (cos < -1.0) {
				cos = -1.0;
			}
			return (float)(Math.Acos(cos) * (180.0 / Math.PI));
		}

		// t is clamped to 0..1.
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d) {
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		// Approximate, as in Unity: equal when the squared distance is below 1e-10.
		public static bool operator ==(Vector3 lhs, Vector3 rhs) {
			return (lhs - rhs).sqrMagnitude < kSqrEpsilon;
		}

		public static bool operator !=(Vector3 lhs, Vector3 rhs) {
			return !(lhs == rhs);
		}

		// Equals is exact (as in Unity); == is the approximate comparison.
		public override bool Equals(object other) {
			if (!(other is Vector3)) {
				return false;
			}
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode() {
			return HashCode.Combine(x, y, z);
		}

		// As the engine prints a vector in the log: one decimal each.
		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Vector4 {
		public float x;
		public float y;
		public float z;
		public float w;

		public static Vector4 zero { get { return new Vector4(); } }
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Rotation of angle degrees around axis.
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (len < 1e-6) {
				return identity;
			}
			double half = angle * (Math.PI / 180.0) * 0.5;
			double s = Math.Sin(half) / len;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		// Degrees; rotates around z, then x, then y (Unity's order).
		public static Quaternion Euler(Vector3 euler) {
			double d2r = Math.PI / 180.0;
			double hx = euler.x * d2r * 0.5;
			double hy = euler.y * d2r * 0.5;
			double hz = euler.z * d2r * 0.5;
			double sx = Math.Sin(hx), cx = Math.Cos(hx);
			double sy = Math.Sin(hy), cy = Math.Cos(hy);
			double sz = Math.Sin(hz), cz = Math.Cos(hz);
			// Product qy * qx * qz, written out.
			double qx = cy * sx * cz + sy * cx * sz;
			double qy = sy * cx * cz - cy * sx * sz;
			double qz = cy * cx * sz - sy * sx * cz;
			double qw = cy * cx * cz + sy * sx * sz;
			return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
		}

		// Euler angles in degrees, each in 0..360, such that Euler(eulerAngles) gives this rotation.
		public Vector3 eulerAngles {
			get {
				double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
				if (n < 1e-20) {
					return Vector3.zero;
				}
				double s = 2.0 / n;
				double qx = x, qy = y, qz = z, qw = w;
				// Rotation matrix elements (row, column) needed for the Z-X-Y decomposition.
				double m00 = 1.0 - s * (qy * qy + qz * qz);
				double m02 = s * (qx * qz + qw * qy);
				double m10 = s * (qx * qy + qw * qz);
				double m11 = 1.0 - s * (qx * qx + qz * qz);
				double m12 = s * (qy * qz - qw * qx);
				double m20 = s * (qx * qz - qw * qy);
				double m22 = 1.0 - s * (qx * qx + qy * qy);
				double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
				double ax = Math.Atan2(-m12, cosX);
				double ay, az;
				if (cosX > 1e-6) {
					ay = Math.Atan2(m02, m22);
					az = Math.Atan2(m10, m11);
				} else {
					// Gimbal lock (x = +-90): y and z turn about the same axis; put it all in y.
					ay = Math.Atan2(-m20, m00);
					az = 0.0;
				}
				double r2d = 180.0 / Math.PI;
				return new Vector3(WrapDegrees(ax * r2d), WrapDegrees(ay * r2d), WrapDegrees(az * r2d));
			}
		}

		static float WrapDegrees(double angle) {
			float a = (float)(angle % 360.0);
			if (a < 0f) {
				a += 360f;
			}
			if (a >= 360f || a == 0f) {
				// Also turns -0 into 0.
				a = 0f;
			}
			return a;
		}

		public static Quaternion Inverse(Quaternion rotation) {
			float n = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
			if (n <= 0f) {
				return identity;
			}
			float inv = 1f / n;
			return new Quaternion(-rotation.x * inv, -rotation.y * inv, -rotation.z * inv, rotation.w * inv);
		}

		// Rotation whose forward (z) axis is forward and whose up (y) axis lies in the plane of forward and upwards.
		public static Quaternion LookRotation(Vector3 forward) {
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 0.5f) {
				// Zero viewing vector: Unity returns identity.
				return identity;
			}
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-12f) {
				// Forward and upwards colinear (or upwards zero): shortest turn from +z to forward.
				return FromToRotation(Vector3.forward, f);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromAxes(r, u, f);
		}

		// Shortest rotation turning the direction fromDirection into toDirection.
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
			Vector3 f = fromDirection.normalized;
			Vector3 t = toDirection.normalized;
			if (f.sqrMagnitude < 0.5f || t.sqrMagnitude < 0.5f) {
				return identity;
			}
			float d = Vector3.Dot(f, t);
			if (d < -0.999999f) {
				// Opposite directions: half a turn about any axis perpendicular to f.
				Vector3 axis = Vector3.Cross(Vector3.right, f);
				if (axis.sqrMagnitude < 1e-6f) {
					axis = Vector3.Cross(Vector3.up, f);
				}
				axis = axis.normalized;
				return new Quaternion(axis.x, axis.y, axis.z, 0f);
			}
			// Half-way quaternion: (f x t, 1 + f.t), normalized.
			Vector3 c = Vector3.Cross(f, t);
			return Normalized(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		// Quaternion of the rotation matrix with columns r (x axis), u (y axis), f (z axis).
		static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f) {
			double m00 = r.x, m10 = r.y, m20 = r.z;
			double m01 = u.x, m11 = u.y, m21 = u.z;
			double m02 = f.x, m12 = f.y, m22 = f.z;
			double trace = m00 + m11 + m22;
			double qx, qy, qz, qw;
			if (trace > 0.0) {
				double s = Math.Sqrt(trace + 1.0) * 2.0;
				qw = 0.25 * s;
				qx = (m21 - m12) / s;
				qy = (m02 - m20) / s;
				qz = (m10 - m01) / s;
			} else if (m00 > m11 && m00 > m22) {
				double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				qw = (m21 - m12) / s;
				qx = 0.25 * s;
				qy = (m01 + m10) / s;
				qz = (m02 + m20) / s;
			} else if (m11 > m22) {
				double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				qw = (m02 - m20) / s;
				qx = (m01 + m10) / s;
				qy = 0.25 * s;
				qz = (m12 + m21) / s;
			} else {
				double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				qw = (m10 - m01) / s;
				qx = (m02 + m20) / s;
				qy = (m12 + m21) / s;
				qz = 0.25 * s;
			}
			return Normalized(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
		}

		static Quaternion Normalized(Quaternion q) {
			double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
			if (n < 1e-12) {
				return identity;
			}
			return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
		}

		static float Dot(Quaternion a, Quaternion b) {
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		// Linear blend along the shorter path, normalized; t is clamped to 0..1.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float sign = Dot(a, b) < 0f ? -1f : 1f;
			float ta = 1f - t;
			float tb = t * sign;
			return Normalized(new Quaternion(a.x * ta + b.x * tb, a.y * ta + b.y * tb, a.z * ta + b.z * tb, a.w * ta + b.w * tb));
		}

		// Spherical blend along the shorter path, normalized; t is clamped to 0..1.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			Quaternion na = Normalized(a);
			Quaternion nb = Normalized(b);
			double cos = Dot(na, nb);
			if (cos < 0.0) {
				cos = -cos;
				nb = new Quaternion(-nb.x, -nb.y, -nb.z, -nb.w);
			}
			double wa, wb;
			if (cos > 0.9995) {
				// Nearly the same rotation: a linear blend is accurate and avoids dividing by ~0.
				wa = 1.0 - t;
				wb = t;
			} else {
				double theta = Math.Acos(cos);
				double sinTheta = Math.Sin(theta);
				wa = Math.Sin((1.0 - t) * theta) / sinTheta;
				wb = Math.Sin(t * theta) / sinTheta;
			}
			return Normalized(new Quaternion(
				(float)(na.x * wa + nb.x * wb),
				(float)(na.y * wa + nb.y * wb),
				(float)(na.z * wa + nb.z * wb),
				(float)(na.w * wa + nb.w * wb)));
		}

		// Applies rhs first, then lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs) {
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		// Rotates point by rotation.
		public static Vector3 operator *(Quaternion rotation, Vector3 point) {
			// t = 2 (q.xyz x v); v' = v + w t + q.xyz x t
			float tx = 2f * (rotation.y * point.z - rotation.z * point.y);
			float ty = 2f * (rotation.z * point.x - rotation.x * point.z);
			float tz = 2f * (rotation.x * point.y - rotation.y * point.x);
			return new Vector3(
				point.x + rotation.w * tx + (rotation.y * tz - rotation.z * ty),
				point.y + rotation.w * ty + (rotation.z * tx - rotation.x * tz),
				point.z + rotation.w * tz + (rotation.x * ty - rotation.y * tx));
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		// Alpha is 1.
		public Color(float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f, 1f); } }

		// t is clamped to 0..1; all four channels are blended.
		public static Color Lerp(Color a, Color b, float t) {
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator +(Color a, Color b) {
			return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		}

		// Approximate, as in Unity: equal when the squared RGBA distance is below 1e-10.
		public static bool operator ==(Color lhs, Color rhs) {
			float dr = lhs.r - rhs.r;
			float dg = lhs.g - rhs.g;
			float db = lhs.b - rhs.b;
			float da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 1e-10f;
		}

		public static bool operator !=(Color lhs, Color rhs) {
			return !(lhs == rhs);
		}

		public override bool Equals(object other) {
			if (!(other is Color)) {
				return false;
			}
			Color c = (Color)other;
			return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		}

		public override int GetHashCode() {
			return HashCode.Combine(r, g, b, a);
		}
	}

	public struct Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		// Halves round to the even integer.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		// 1 for zero and positive values, -1 for negative ones.
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Clamp(float value, float min, float max) {
			if (value < min) {
				return min;
			}
			if (value > max) {
				return max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max) {
			if (value < min) {
				return min;
			}
			if (value > max) {
				return max;
			}
			return value;
		}

		public static float Clamp01(float value) {
			if (value < 0f) {
				return 0f;
			}
			if (value > 1f) {
				return 1f;
			}
			return value;
		}

		// t is clamped to 0..1.
		public static float Lerp(float a, float b, float t) {
			return a + (b - a) * Clamp01(t);
		}

		// True when a and b differ by no more than a tiny amount relative to their size.
		public static bool Approximately(float a, float b) {
			float tolerance = Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
			return Math.Abs(b - a) < tolerance;
		}
	}

	// UnityEngine.Random: one global generator (xorshift128), reseeded by setting seed.
	public static class Random {
		static uint s0, s1, s2, s3;
		static int currentSeed;

		static Random() {
			InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
		}

		static void InitState(int newSeed) {
			currentSeed = newSeed;
			// Spread the seed over the four state words (a linear congruential step each).
			uint v = (uint)newSeed;
			s0 = v;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
			if ((s0 | s1 | s2 | s3) == 0u) {
				s3 = 1u;
			}
		}

		static uint NextUInt() {
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		public static int seed {
			get { return currentSeed; }
			set { InitState(value); }
		}

		// Uniform in 0..1, both ends included.
		public static float value {
			get { return (float)(NextUInt() / (double)uint.MaxValue); }
		}

		// Uniform in min..max, both ends included.
		public static float Range(float min, float max) {
			return min + (max - min) * value;
		}

		// min included, max excluded; min if the two are equal. With min > max the result is in (max, min].
		public static int Range(int min, int max) {
			if (min == max) {
				return min;
			}
			long span = (long)max - min;
			ulong size = (ulong)Math.Abs(span);
			ulong r = (((ulong)NextUInt() << 32) | NextUInt()) % size;
			if (span > 0) {
				return (int)(min + (long)r);
			}
			return (int)(min - (long)r);
		}

		// A random point on the surface of the unit sphere.
		public static Vector3 onUnitSphere {
			get {
				// Uniform z in [-1, 1] and a uniform angle around z give a uniform point on the sphere.
				double zc = 2.0 * (NextUInt() / (double)uint.MaxValue) - 1.0;
				double phi = 2.0 * Math.PI * (NextUInt() / (double)uint.MaxValue);
				double rad = Math.Sqrt(Math.Max(0.0, 1.0 - zc * zc));
				return new Vector3((float)(rad * Math.Cos(phi)), (float)(rad * Math.Sin(phi)), (float)zc);
			}
		}
	}

	public struct Bounds {
		Vector3 m_Center;
		Vector3 m_Size;

		public Bounds(Vector3 center, Vector3 size) {
			m_Center = center;
			m_Size = size;
		}

		public Vector3 center {
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size {
			get { return m_Size; }
			set { m_Size = value; }
		}
	}

	public struct Ray {
		Vector3 m_Origin;
		Vector3 m_Direction;

		// The direction is stored normalized.
		public Ray(Vector3 origin, Vector3 direction) {
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin {
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction {
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	// A key of a curve, with flat tangents.
	public struct Keyframe {
		public float time, value;

		public Keyframe(float time, float value) {
			this.time = time;
			this.value = value;
		}
	}

	// A Hermite curve through its keys (sorted by time), flat at each key; held at the first/last value outside them.
	public class AnimationCurve {
		readonly Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) {
			List<Keyframe> sorted = new List<Keyframe>(keys ?? new Keyframe[0]);
			sorted.Sort((p, q) => p.time.CompareTo(q.time));
			m_Keys = sorted.ToArray();
		}

		public float Evaluate(float time) {
			int n = m_Keys.Length;
			if (n == 0) {
				return 0f;
			}
			if (n == 1 || time <= m_Keys[0].time) {
				return m_Keys[0].value;
			}
			if (time >= m_Keys[n - 1].time) {
				return m_Keys[n - 1].value;
			}
			int i = 0;
			while (time >= m_Keys[i + 1].time) {
				i++;
			}
			Keyframe k0 = m_Keys[i];
			Keyframe k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) {
				return k1.value;
			}
			float s = (time - k0.time) / dt;
			float h01 = s * s * (3f - 2f * s);
			return k0.value + h01 * (k1.value - k0.value);
		}
	}
}
