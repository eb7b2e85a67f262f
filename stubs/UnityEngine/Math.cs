// Stand-in for Unity's value types: only the members the game calls, with real math. Not Unity.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2 (0, 0); } }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return Mathf.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3 (a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator / (Vector3 a, float f) { return new Vector3 (a.x / f, a.y / f, a.z / f); }
		/// <summary>
		/// Comparison is exact here. Unity's == treats vectors within about 1e-5 of each other as
		/// equal.
		/// </summary>
		public static bool operator == (Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp (t, 0, 1); }
		public static Vector3 MoveTowards (Vector3 from, Vector3 to, float step) {
			Vector3 d = to - from;
			return d.magnitude <= step ? to : from + d.normalized * step;
		}
		// Turns from's direction towards to's by at most maxRadians; the length moves by at most maxMagnitude.
		public static Vector3 RotateTowards (Vector3 from, Vector3 to, float maxRadians, float maxMagnitude) {
			Vector3 a = from.normalized, b = to.normalized;
			float angle = Mathf.Acos (Mathf.Clamp (Dot (a, b), -1, 1));
			float t = angle > 1e-4f ? Mathf.Min (1, maxRadians / angle) : 1;
			Vector3 dir = t >= 1 ? b : (a * Mathf.Sin ((1 - t) * angle) + b * Mathf.Sin (t * angle)) / Mathf.Sin (angle);
			return dir * (from.magnitude + Mathf.Clamp (to.magnitude - from.magnitude, -maxMagnitude, maxMagnitude));
		}
		public override string ToString () { return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }
		public static Quaternion AngleAxis (float degrees, Vector3 axis) {
			Vector3 a = axis.normalized * Mathf.Sin (degrees * Mathf.Deg2Rad / 2);
			return new Quaternion (a.x, a.y, a.z, Mathf.Cos (degrees * Mathf.Deg2Rad / 2));
		}
		// Yaw about world up, then pitch: forward points along f, with no roll.
		public static Quaternion LookRotation (Vector3 f) {
			return AngleAxis (Mathf.Atan2 (f.x, f.z) * Mathf.Rad2Deg, Vector3.up) * AngleAxis (-Mathf.Atan2 (f.y, Mathf.Sqrt (f.x * f.x + f.z * f.z)) * Mathf.Rad2Deg, new Vector3 (1, 0, 0));
		}
		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }
		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0) * Inverse (q);
			return new Vector3 (r.x, r.y, r.z);
		}
		/// <summary>
		/// This step blends linearly and then normalises, so each turn is close to maxDegrees but
		/// not exactly it. Unity turns along the sphere by exactly that angle.
		/// </summary>
		public static Quaternion RotateTowards (Quaternion from, Quaternion to, float maxDegrees) {
			float dot = from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w;
			float angle = 2 * Mathf.Acos (Mathf.Min (1, Mathf.Abs (dot))) * Mathf.Rad2Deg;
			if (angle <= maxDegrees) {
				return to;
			}
			float t = maxDegrees / angle, s = dot < 0 ? -t : t;
			Quaternion q = new Quaternion (from.x * (1 - t) + to.x * s, from.y * (1 - t) + to.y * s, from.z * (1 - t) + to.z * s, from.w * (1 - t) + to.w * s);
			float m = Mathf.Sqrt (q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion (q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public static Color white { get { return new Color { r = 1, g = 1, b = 1, a = 1 }; } }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 center { get { return new Vector2 (x + width / 2, y + height / 2); } }
		public bool Contains (Vector3 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
		public static float Abs (float f) { return Math.Abs (f); }
		public static float Sign (float f) { return f < 0 ? -1 : 1; }
		public static float Min (float a, float b) { return Math.Min (a, b); }
		public static float Clamp (float f, float min, float max) { return f < min ? min : f > max ? max : f; }
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }
		public static float Sqrt (float f) { return (float)Math.Sqrt (f); }
		public static float Sin (float f) { return (float)Math.Sin (f); }
		public static float Cos (float f) { return (float)Math.Cos (f); }
		public static float Tan (float f) { return (float)Math.Tan (f); }
		public static float Acos (float f) { return (float)Math.Acos (f); }
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
	}
}
