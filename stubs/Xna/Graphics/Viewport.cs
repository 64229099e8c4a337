// Stand-in for XNA Framework 3.1: Viewport.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        public float AspectRatio
        {
            get
            {
                if (Height == 0 || Width == 0)
                {
                    return 0.0f;
                }
                return (float)Width / (float)Height;
            }
        }

        //! on a PC the whole viewport is title safe
        public Rectangle TitleSafeArea
        {
            get { return new Rectangle(X, Y, Width, Height); }
        }

        //! object space to screen space
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix matrix = world * view * projection;
            Vector3 v = Vector3.Transform(source, matrix);
            float a = source.X * matrix.M14 + source.Y * matrix.M24 + source.Z * matrix.M34 + matrix.M44;
            if (!WithinEpsilon(a, 1.0f))
            {
                v = new Vector3(v.X / a, v.Y / a, v.Z / a);
            }
            return new Vector3(
                (v.X + 1.0f) * 0.5f * Width + X,
                (-v.Y + 1.0f) * 0.5f * Height + Y,
                v.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        //! screen space to object space
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix matrix = Matrix.Invert(world * view * projection);
            Vector3 s = new Vector3(
                ((source.X - X) / Width * 2.0f) - 1.0f,
                -(((source.Y - Y) / Height * 2.0f) - 1.0f),
                (source.Z - MinDepth) / (MaxDepth - MinDepth));
            Vector3 v = Vector3.Transform(s, matrix);
            float a = s.X * matrix.M14 + s.Y * matrix.M24 + s.Z * matrix.M34 + matrix.M44;
            if (!WithinEpsilon(a, 1.0f))
            {
                v = new Vector3(v.X / a, v.Y / a, v.Z / a);
            }
            return v;
        }

        static bool WithinEpsilon(float a, float b)
        {
            float num = a - b;
            return (-1.401298E-45f <= num) && (num <= float.Epsilon);
        }

        public override string ToString()
        {
            return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3} MinDepth:{4} MaxDepth:{5}}}", X, Y, Width, Height, MinDepth, MaxDepth);
        }
    }
}
