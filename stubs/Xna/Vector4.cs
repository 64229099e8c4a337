// Stand-in for XNA Framework 3.1: Vector4, a 4D vector of floats (also used as an RGBA colour).
namespace Microsoft.Xna.Framework
{
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static Vector4 One { get { return new Vector4(1f, 1f, 1f, 1f); } }

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        //! Row vector times matrix: (x, y, z, 1) * m, keeping w (for a projection, divide by W).
        public static Vector4 Transform(Vector3 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44);
        }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
        public static Vector4 operator *(float s, Vector4 a) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
    }
}
