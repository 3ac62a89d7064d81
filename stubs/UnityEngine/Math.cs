// Stand-in for the Unity engine: vectors, rotations and the small maths helpers that the game calls,
// with the arithmetic handed on to System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	/// <summary>
	/// Each struct keeps plain float fields and converts implicitly to and from its System.Numerics
	/// counterpart, so operations convert, compute in System.Numerics and convert back; Vector2
	/// only stores, turning into a Vector3 with z set to 0 or taking x and y from one.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2 (0, 0); } }

		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }

		public float magnitude { get { return ((N.Vector3)this).Length (); } }

		/// <summary>
		/// As in Unity, a vector too short to normalize gives zero.
		/// </summary>
		public Vector3 normalized { get { return magnitude < 1e-5f ? zero : (Vector3)N.Vector3.Normalize (this); } }

		public static float Distance (Vector3 a, Vector3 b)
		{
			return N.Vector3.Distance (a, b);
		}

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 toTarget = target - current;
			float distance = toTarget.magnitude;
			if (distance <= maxDistanceDelta || distance == 0)
			{
				return target;
			}
			return current + toTarget / distance * maxDistanceDelta;
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
		{
			return N.Vector3.Lerp (a, b, Mathf.Clamp (t, 0, 1));
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return (N.Vector3)a + (N.Vector3)b; }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return (N.Vector3)a - (N.Vector3)b; }
		public static Vector3 operator * (Vector3 a, float d) { return (N.Vector3)a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return (N.Vector3)a / d; }

		public static implicit operator N.Vector3 (Vector3 v) { return new N.Vector3 (v.x, v.y, v.z); }
		public static implicit operator Vector3 (N.Vector3 v) { return new Vector3 (v.X, v.Y, v.Z); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		/// <summary>
		/// Unity's order: z first, then x, then y, in degrees.
		/// </summary>
		public static Quaternion Euler (Vector3 euler)
		{
			return AngleAxis (euler.y, Vector3.up) * AngleAxis (euler.x, Vector3.right) * AngleAxis (euler.z, Vector3.forward);
		}

		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			return N.Quaternion.CreateFromAxisAngle (N.Vector3.Normalize (axis), angle * MathF.PI / 180);
		}

		public static Quaternion LookRotation (Vector3 forward)
		{
			return LookRotation (forward, Vector3.up);
		}

		/// <summary>
		/// The z axis along forward, the x axis along upwards x forward and the y axis along forward x x.
		/// </summary>
		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards)
		{
			// A zero forward gives NaN components in this stub, unlike Unity, which logs a message
			// and returns the identity rotation.
			N.Vector3 f = N.Vector3.Normalize (forward);
			N.Vector3 r = N.Vector3.Cross (upwards, f);
			r = r.LengthSquared () < 1e-12f ? N.Vector3.UnitX : N.Vector3.Normalize (r);
			N.Vector3 u = N.Vector3.Cross (f, r);
			return N.Quaternion.CreateFromRotationMatrix (new N.Matrix4x4 (r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1));
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t)
		{
			return N.Quaternion.Lerp (a, b, Mathf.Clamp (t, 0, 1));
		}

		/// <summary>
		/// Degrees from 0 to 360, in Unity's z, x, y order.
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				float ex = MathF.Asin (Mathf.Clamp (2 * (w * x - y * z), -1, 1));
				float ey = MathF.Atan2 (2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				float ez = MathF.Atan2 (2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
				return new Vector3 (Degrees (ex), Degrees (ey), Degrees (ez));
			}
		}

		static float Degrees (float radians)
		{
			float degrees = radians * 180 / MathF.PI;
			return degrees < 0 ? degrees + 360 : degrees;
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) { return (N.Quaternion)a * (N.Quaternion)b; }
		public static Vector3 operator * (Quaternion rotation, Vector3 point) { return N.Vector3.Transform (point, rotation); }

		public static implicit operator N.Quaternion (Quaternion q) { return new N.Quaternion (q.x, q.y, q.z, q.w); }
		public static implicit operator Quaternion (N.Quaternion q) { return new Quaternion (q.X, q.Y, q.Z, q.W); }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains (Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public static class Mathf
	{
		public static float Abs (float f)
		{
			return Math.Abs (f);
		}

		public static float Clamp (float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}
	}

	public static class Random
	{
		static readonly System.Random _random = new System.Random ();

		/// <summary>
		/// A float from min to max.
		/// </summary>
		public static float Range (float min, float max)
		{
			// NextDouble stays below 1, so max itself never comes back in this stub, unlike Unity,
			// whose float Range includes max.
			return min + (float)_random.NextDouble () * (max - min);
		}
	}
}
