// Stand-in for Unity's math types (UnityEngine): vectors, quaternions in Unity's conventions (Euler
// angles applied Z, then X, then Y) and colours. Not Unity: a plain stand-in that lets src/ run.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero { get { return new Vector2(0, 0); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
    public Vector2 normalized { get { return magnitude > 1e-5f ? this / magnitude : zero; } }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    public override string ToString() { return $"({x:F2}, {y:F2})"; }
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public Vector3 normalized { get { return magnitude > 1e-5f ? this * (1 / magnitude) : zero; } }

    public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
    public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    // Equal when closer than 1e-5, as in Unity.
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    public override string ToString() { return $"({x:F2}, {y:F2}, {z:F2})"; }
  }

  /// <summary>
  /// Without a ToString override, a Quaternion prints as its type name, unlike Unity, which prints
  /// its four components.
  /// </summary>
  public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    /// <summary>
    /// AngleAxis and Inverse are internal here, while Unity's are public.
    /// </summary>
    internal static Quaternion AngleAxis(float angle, Vector3 axis) {
      axis = axis.normalized;
      double half = angle * Math.PI / 360;
      float s = (float)Math.Sin(half);
      return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
    }

    internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static Quaternion Euler(float x, float y, float z) {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, new Vector3(0, 0, 1));
    }

    /// <summary>
    /// The angles that Euler takes back to this rotation, each in 0..360.
    /// </summary>
    public Vector3 eulerAngles {
      get {
        double m12 = 2 * (y * z - w * x);
        double ax = Math.Asin(Math.Max(-1, Math.Min(1, -m12))), ay, az = 0;
        if (Math.Abs(m12) < 0.99999) {
          ay = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
          az = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
        }
        else {
          ay = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
        }
        return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
      }
    }

    private static float Degrees(double radians) {
      // Rounding to four decimal places makes near-whole angles come out whole, which Unity does
      // not do: a computed 44.99999 becomes 45.
      double d = Math.Round(radians * 180 / Math.PI, 4);
      return (float)((d % 360 + 360) % 360);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
      return new Vector3(p.x, p.y, p.z);
    }

    // Equal when their dot product is nearly 1, as in Unity.
    public static bool operator ==(Quaternion a, Quaternion b) {
      return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f;
    }

    public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
  }

  public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public override string ToString() { return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})"; }
  }

  public static class Mathf {
    public static float Abs(float f) { return Math.Abs(f); }
  }
}
