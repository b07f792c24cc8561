// Stand-in for UnityEngine's math structs: Vector2, Vector3, Quaternion, Matrix4x4, Color, Rect, Bounds, Plane, Ray (Unity engine API).
using System;
using N = System.Numerics;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 down { get { return new Vector2(0f, -1f); } }

		public float magnitude { get { return MathF.Sqrt(x * x + y * y); } }

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (a - b).magnitude;
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

		// Unity compares vectors approximately: equal when the difference is shorter than 1e-5.
		public static bool operator ==(Vector2 a, Vector2 b)
		{
			float dx = a.x - b.x, dy = a.y - b.y;
			return dx * dx + dy * dy < 9.99999944E-11f;
		}

		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0f) { }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		internal N.Vector3 Num { get { return new N.Vector3(x, y, z); } }
		internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return From(N.Vector3.Cross(a.Num, b.Num));
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return From(N.Vector3.Lerp(a.Num, b.Num, Mathf.Clamp01(t)));
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).Num.LengthSquared() < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	// Same Hamilton algebra as System.Numerics; Unity's left-handed frame only changes how it is drawn.
	public struct Quaternion
	{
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

		internal N.Quaternion Num { get { return new N.Quaternion(x, y, z, w); } }
		internal static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

		// Rotates about Z, then X, then Y: Ry * Rx * Rz.
		public static Quaternion Euler(float x, float y, float z)
		{
			return From(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			return From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.Num), angle * Mathf.Deg2Rad));
		}

		// The rotation that turns forward to the given direction, keeping up as near to upwards as it can.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			// A zero forward normalises to NaN here, so the result is NaN. Unity instead logs that
			// the viewing vector is zero and returns the identity.
			N.Vector3 f = N.Vector3.Normalize(forward.Num);
			N.Vector3 c = N.Vector3.Cross(upwards.Num, f);
			// Looking along upwards, Unity keeps the world x axis as right (straight down is pitch 90).
			N.Vector3 r = c.LengthSquared() < 1e-12f ? N.Vector3.UnitX : N.Vector3.Normalize(c);
			N.Vector3 u = N.Vector3.Cross(f, r);
			var m = new N.Matrix4x4(r.X, r.Y, r.Z, 0f, u.X, u.Y, u.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f);
			return From(N.Quaternion.Normalize(N.Quaternion.CreateFromRotationMatrix(m)));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			return From(N.Quaternion.Inverse(q.Num));
		}

		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = MathF.Min(MathF.Abs(N.Quaternion.Dot(a.Num, b.Num)), 1f);
			return dot > 0.999999f ? 0f : MathF.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		// Degrees in 0..360, in Euler's order; at +-90 pitch the roll is folded into yaw.
		public Vector3 eulerAngles
		{
			get
			{
				// Normalised and worked in double so that the angles stay exact close to +-90 pitch.
				double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
				double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
				double sx = 2 * (qw * qx - qy * qz), sy = 2 * (qx * qz + qw * qy), cy = 1 - 2 * (qx * qx + qy * qy);
				double cx = Math.Sqrt(sy * sy + cy * cy), ey, ez;
				if (cx > 1E-9)
				{
					ey = Math.Atan2(sy, cy);
					ez = Math.Atan2(2 * (qx * qy + qw * qz), 1 - 2 * (qx * qx + qz * qz));
				}
				else
				{
					ey = Math.Atan2(-2 * (qx * qz - qw * qy), 1 - 2 * (qy * qy + qz * qz));
					ez = 0;
				}
				return new Vector3(Wrap(Math.Atan2(sx, cx)), Wrap(ey), Wrap(ez));
			}
		}

		private static float Wrap(double rad)
		{
			float d = Mathf.Repeat((float)(rad * (180 / Math.PI)), 360f);
			return d >= 360f ? 0f : d;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return From(a.Num * b.Num);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			return Vector3.From(N.Vector3.Transform(v.Num, q.Num));
		}

		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	// Nothing reads a matrix's elements.
	public struct Matrix4x4
	{
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			// Always returns the all-zero default matrix and ignores pos, q and s, whereas Unity's
			// TRS builds the translation, rotation and scale matrix.
			return new Matrix4x4();
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size
		{
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		public Vector3 max { get { return center + extents; } }
	}

	// Points p with Dot(normal, p) + distance == 0.
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			normal = Vector3.From(N.Vector3.Normalize(inNormal.Num));
			distance = -N.Vector3.Dot(normal.Num, inPoint.Num);
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return N.Vector3.Dot(normal.Num, point.Num) + distance;
		}

		public bool GetSide(Vector3 point)
		{
			return GetDistanceToPoint(point) > 0f;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = Vector3.From(N.Vector3.Normalize(direction.Num));
		}
	}
}
