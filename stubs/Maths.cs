// Stand-in for Unity's vector, quaternion, matrix, colour and Mathf types (Unity cannot be had
// here): only the members that src/ and the example use, on top of System.Numerics.
using System;
using Num = System.Numerics;
using static System.FormattableString;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(float f, Vector2 v) => new(f * v.x, f * v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal Num.Vector3 num => new(x, y, z);

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public float magnitude => num.Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.num + b.num);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.num - b.num);
        public static Vector3 operator -(Vector3 a) => new(-a.num);
        public static Vector3 operator *(Vector3 a, float f) => new(a.num * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, float f) => new(a.num / f);
        // Unity's == is true for vectors closer than 1e-5.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Dot(Vector3 a, Vector3 b) => Num.Vector3.Dot(a.num, b.num);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(Num.Vector3.Cross(a.num, b.num));
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.num * b.num);

        // A critically damped spring toward target, its offset capped so that the speed stays
        // under maxSpeed; it never passes the target.
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity,
            float smoothTime, float maxSpeed, float deltaTime)
        {
            // Unity clamps smoothTime to at least 0.0001 and approximates this exponential with a
            // polynomial; this stub does neither, so a smoothTime of 0 makes omega infinite here,
            // and its results differ slightly from Unity's.
            float omega = 2 / smoothTime, decay = MathF.Exp(-omega * deltaTime);
            Vector3 offset = current - target;
            if (offset.magnitude > maxSpeed * smoothTime) offset = offset.normalized * (maxSpeed * smoothTime);
            Vector3 push = (currentVelocity + omega * offset) * deltaTime;
            currentVelocity = (currentVelocity - omega * push) * decay;
            Vector3 next = current - offset + (offset + push) * decay;
            if (Dot(target - current, next - target) > 0)
            {
                currentVelocity = zero;
                return target;
            }
            return next;
        }

        public override string ToString() => Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public Vector4(float x, float y, float z) : this(x, y, z, 0) { }
        public static implicit operator Vector3(Vector4 v) => new(v.x, v.y, v.z);
        public override string ToString() => Invariant($"({x:F2}, {y:F2}, {z:F2}, {w:F2})");
    }

    public struct Quaternion
    {
        const float Degree = MathF.PI / 180;
        internal Num.Quaternion q;
        internal Quaternion(Num.Quaternion q) { this.q = q; }

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) =>
            new(Num.Quaternion.CreateFromYawPitchRoll(y * Degree, x * Degree, z * Degree));
        public static Quaternion Inverse(Quaternion rotation) => new(Num.Quaternion.Inverse(rotation.q));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
        public static Vector3 operator *(Quaternion rotation, Vector3 v) => new(Num.Vector3.Transform(v.num, rotation.q));

        // Read back from the rotated axes, each angle in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 forward = this * new Vector3(0, 0, 1), right = this * new Vector3(1, 0, 0), up = this * Vector3.up;
                return new(Wrap(MathF.Asin(Math.Clamp(-forward.y, -1, 1))), Wrap(MathF.Atan2(forward.x, forward.z)),
                    Wrap(MathF.Atan2(right.y, up.y)));
            }
        }
        static float Wrap(float radians) => (radians / Degree + 360) % 360;
    }

    // A transform's matrix: rotation and translation only, as transforms here have no scale.
    public struct Matrix4x4
    {
        internal Quaternion rotation;
        internal Vector3 translation;
        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            Vector3 p = m.rotation * (Vector3)v + m.translation * v.w;
            return new Vector4(p.x, p.y, p.z, v.w);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Unity prints colours with three decimals; this stub prints two.
        /// </summary>
        public override string ToString() => Invariant($"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})");
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
    }
}
