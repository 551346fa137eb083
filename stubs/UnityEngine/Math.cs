// Stand-in for the Unity engine: vectors, colours, bounds and the math helpers the scripts call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }

        //------------------------------------------------------------------------------

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        //------------------------------------------------------------------------------

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        //------------------------------------------------------------------------------

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            return Vector3.MoveTowards(current, target, maxDistanceDelta);
        }
    }

    //------------------------------------------------------------------------------

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }

        //------------------------------------------------------------------------------

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        // Equal when closer than 1e-5, as the engine compares vectors.
        public static bool operator ==(Vector3 a, Vector3 b) { return Distance(a, b) < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        /// <summary>
        /// Uses the same 1e-5 tolerance as ==. Unity's Vector3.Equals compares the components
        /// exactly.
        /// </summary>
        public override bool Equals(object other) { return other is Vector3 v && this == v; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }

        //------------------------------------------------------------------------------

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        //------------------------------------------------------------------------------

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float dist = Distance(current, target);
            // Arrives exactly once the step reaches the target, never overshooting it.
            if (dist <= maxDistanceDelta || dist == 0)
            {
                return target;
            }
            return current + (target - current) * (maxDistanceDelta / dist);
        }

        public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
    }

    //------------------------------------------------------------------------------

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    //------------------------------------------------------------------------------

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }
    }

    //------------------------------------------------------------------------------

    public static class Mathf
    {
        // Rounds half to even, as the engine does.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        // Goes from 0 up to length and back down as t grows.
        public static float PingPong(float t, float length)
        {
            float rest = t - (float)Math.Floor(t / (length * 2)) * length * 2;
            return length - Math.Abs(rest - length);
        }
    }

    //------------------------------------------------------------------------------

    public static class Random
    {
        static System.Random rnd = new System.Random();

        /// <summary>
        /// A seed gives a different sequence here than in Unity, whose generator is not
        /// System.Random.
        /// </summary>
        public static void InitState(int seed) { rnd = new System.Random(seed); }

        // The upper bound is exclusive, as for the engine's integer Range.
        public static int Range(int minInclusive, int maxExclusive) { return rnd.Next(minInclusive, maxExclusive); }
    }
}
