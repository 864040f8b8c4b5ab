// Stand-in for Unity.Mathematics: float3, float4, float4x4, quaternion, the math functions the
// project calls and the xorshift Random (a seed of 0 is rejected, as Unity's safety checks do).
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator +(float3 a, float b) => new float3(a.x + b, a.y + b, a.z + b);
        public static float3 operator +(float a, float3 b) => new float3(a + b.x, a + b.y, a + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator -(float3 a, float b) => new float3(a.x - b, a.y - b, a.z - b);
        public static float3 operator -(float a, float3 b) => new float3(a - b.x, a - b.y, a - b.z);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float a, float3 b) => new float3(a * b.x, a * b.y, a * b.z);
        public static float3 operator /(float3 a, float3 b) => new float3(a.x / b.x, a.y / b.y, a.z / b.z);
        public static float3 operator /(float3 a, float b) => new float3(a.x / b, a.y / b, a.z / b);
        public bool Equals(float3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is float3 f && Equals(f);
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    [Serializable]
    public struct float4 : IEquatable<float4>
    {
        public float x, y, z, w;
        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public float4(float3 xyz, float w) : this(xyz.x, xyz.y, xyz.z, w) { }
        public float3 xyz { get => new float3(x, y, z); set { x = value.x; y = value.y; z = value.z; } }
        public bool Equals(float4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
        public override bool Equals(object o) => o is float4 f && Equals(f);
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2 ^ w.GetHashCode() >> 1;
        public override string ToString() => $"float4({x}f, {y}f, {z}f, {w}f)";
    }

    /// <summary>A column-major 4x4 matrix: c3 holds the translation.</summary>
    [Serializable]
    public struct float4x4
    {
        public float4 c0, c1, c2, c3;
        public float4x4(float4 c0, float4 c1, float4 c2, float4 c3) { this.c0 = c0; this.c1 = c1; this.c2 = c2; this.c3 = c3; }
        public static readonly float4x4 identity = new float4x4(new float4(1, 0, 0, 0), new float4(0, 1, 0, 0), new float4(0, 0, 1, 0), new float4(0, 0, 0, 1));
        public override string ToString() => $"float4x4({c0}, {c1}, {c2}, {c3})";
    }

    [Serializable]
    public struct quaternion
    {
        public float4 value;
        public quaternion(float x, float y, float z, float w) => value = new float4(x, y, z, w);
        public static readonly quaternion identity = new quaternion(0, 0, 0, 1);
        public override string ToString() => $"quaternion({value.x}f, {value.y}f, {value.z}f, {value.w}f)";
    }

    public static class math
    {
        public static int max(int a, int b) => a > b ? a : b;
        /// <summary>
        /// With a NaN second argument this returns NaN, because a &gt; b is false and b is
        /// returned, so max(1f, NaN) is NaN; Unity's math.max returns x when y is NaN, giving 1.
        /// </summary>
        public static float max(float a, float b) => a > b ? a : b;
        public static int min(int a, int b) => a < b ? a : b;
        /// <summary>
        /// As with max, min(1f, NaN) gives NaN here, where Unity's math.min returns 1.
        /// </summary>
        public static float min(float a, float b) => a < b ? a : b;
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float length(float3 v) => (float)Math.Sqrt(dot(v, v));
        /// <summary>v / length(v): a zero vector gives NaNs, as in Unity.</summary>
        public static float3 normalize(float3 v) => v * (1f / length(v));
        public static float acos(float x) => (float)Math.Acos(x);
        public static float degrees(float radians) => radians * (float)(180.0 / Math.PI);
        public static float pow(float x, float y) => (float)Math.Pow(x, y);

        // ---- for the transform stand-ins ----
        internal static float3 rotate(quaternion q, float3 v)
        {
            var u = q.value.xyz;
            var t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }
        internal static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        /// <summary>Translation, rotation and uniform scale as a matrix.</summary>
        internal static float4x4 TRS(float3 t, quaternion r, float s) => new float4x4(
            new float4(rotate(r, new float3(s, 0, 0)), 0), new float4(rotate(r, new float3(0, s, 0)), 0),
            new float4(rotate(r, new float3(0, 0, s)), 0), new float4(t, 1));
        internal static float4 mul(float4x4 m, float4 v) => new float4(
            m.c0.x * v.x + m.c1.x * v.y + m.c2.x * v.z + m.c3.x * v.w, m.c0.y * v.x + m.c1.y * v.y + m.c2.y * v.z + m.c3.y * v.w,
            m.c0.z * v.x + m.c1.z * v.y + m.c2.z * v.z + m.c3.z * v.w, m.c0.w * v.x + m.c1.w * v.y + m.c2.w * v.z + m.c3.w * v.w);
        internal static float4x4 mul(float4x4 a, float4x4 b) => new float4x4(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2), mul(a, b.c3));
    }

    /// <summary>A small xorshift generator; the struct carries its state, so copies replay the same sequence.</summary>
    [Serializable]
    public struct Random
    {
        public uint state;
        public Random(uint seed)
        {
            if (seed == 0) throw new ArgumentException("Seed must be non-zero", nameof(seed));
            state = seed;
            NextState();
        }
        uint NextState()
        {
            if (state == 0) throw new InvalidOperationException("Random is not initialized with a non-zero seed");
            uint t = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return t;
        }
        float NextFloat() => (NextState() >> 9) * (1f / 8388608f);
        /// <summary>Uniform in [min, max).</summary>
        public float NextFloat(float min, float max) => min + NextFloat() * (max - min);
        /// <summary>Uniform over all uint values.</summary>
        public uint NextUInt() => NextState() - 1u;
        /// <summary>A generator seeded from a hash of the index, so near indices give unrelated sequences.</summary>
        public static Random CreateFromIndex(uint index)
        {
            // These hash steps are not the ones Unity's CreateFromIndex applies to index + 62, so
            // the same index seeds a different sequence here than in Unity.
            uint h = index + 62u;
            h = (h ^ (h >> 16)) * 0x7feb352du;
            h = (h ^ (h >> 15)) * 0x846ca68bu;
            return new Random((h ^ (h >> 16)) | 1u);
        }
        /// <summary>Each component uniform in [0, 1).</summary>
        public float3 NextFloat3() => new float3(NextFloat(), NextFloat(), NextFloat());
        /// <summary>A uniformly distributed unit vector.</summary>
        public float3 NextFloat3Direction()
        {
            float z = NextFloat() * 2f - 1f, phi = NextFloat() * 2f * (float)Math.PI, r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
            return new float3(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi), z);
        }
    }
}
