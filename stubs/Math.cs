// A plain stand-in for the Unity engine, which is not rebuilt here: Unity's vector and rotation types,
// handing the math on to System.Numerics.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Vector3 has many more members, such as magnitude, normalized and Distance, which
    /// this stub leaves out.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => a * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        internal System.Numerics.Vector3 numerics => new System.Numerics.Vector3(x, y, z);
    }

    /// <summary>
    /// Unity's Quaternion exposes public x, y, z and w fields; this stub keeps its value only in an
    /// internal System.Numerics quaternion.
    /// </summary>
    public struct Quaternion
    {
        internal System.Numerics.Quaternion numerics;

        Quaternion(System.Numerics.Quaternion numerics)
        {
            this.numerics = numerics;
        }

        public static Quaternion identity => new Quaternion(System.Numerics.Quaternion.Identity);

        /// <summary>Degrees; as in Unity, z turns first, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180));
        }

        public static Quaternion Inverse(Quaternion a) => new Quaternion(System.Numerics.Quaternion.Inverse(a.numerics));

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(System.Numerics.Quaternion.Lerp(a.numerics, b.numerics, Math.Clamp(t, 0, 1)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.numerics * b.numerics);

        public static Vector3 operator *(Quaternion a, Vector3 v)
        {
            System.Numerics.Vector3 r = System.Numerics.Vector3.Transform(v.numerics, a.numerics);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }
}
