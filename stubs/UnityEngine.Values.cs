// Stand-in for the Unity engine's value types and enums, with Unity's numbers where the code compares them.
using System;

namespace UnityEngine
{
    public record struct Vector2(float x, float y);

    /// <summary>
    /// Equality here is exact, field by field. Unity's == on Vector3 counts vectors less than about
    /// 1e-5 apart as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public float sqrMagnitude => x * x + y * y + z * z;
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public float xMax => x + width;

        public bool Contains(Vector2 p) => p.x >= x && p.x < xMax && p.y >= y && p.y < y + height;
    }

    public record struct Bounds(Vector3 center, Vector3 size)
    {
        public Vector3 min => new Vector3(center.x - size.x / 2f, center.y - size.y / 2f, center.z - size.z / 2f);
        public Vector3 max => new Vector3(center.x + size.x / 2f, center.y + size.y / 2f, center.z + size.z / 2f);

        public void Encapsulate(Bounds other)
        {
            Vector3 a = min, b = max, c = other.min, d = other.max;
            var lo = new Vector3(Math.Min(a.x, c.x), Math.Min(a.y, c.y), Math.Min(a.z, c.z));
            var hi = new Vector3(Math.Max(b.x, d.x), Math.Max(b.y, d.y), Math.Max(b.z, d.z));
            center = new Vector3((lo.x + hi.x) / 2f, (lo.y + hi.y) / 2f, (lo.z + hi.z) / 2f);
            size = new Vector3(hi.x - lo.x, hi.y - lo.y, hi.z - lo.z);
        }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f, 1f);

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
                from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }

        public override string ToString() => FormattableString.Invariant($"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})");
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public enum TextureFormat { RGBA32 = 4 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum CursorLockMode { None, Locked, Confined }

    public enum EventType { MouseDown = 0, KeyDown = 4, Repaint = 7, Layout = 8, Used = 12 }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, KeypadEnter = 271, RightControl = 305, LeftControl = 306 }
}
