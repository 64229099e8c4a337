/*
 * Minimum and maximum for ints and floats, and component by component for Vector2 and Vector4;
 * Bounds2D.Accumulate uses the Vector2 forms to grow its corners.
 */
using Microsoft.Xna.Framework;

namespace LorvoTec
{
    public class MathsHelp
    {
        /// <summary>
        /// On equal inputs, or a float NaN, the comparison is false and Rhs is returned; Min
        /// behaves the same way.
        /// </summary>
        public static int Max(int Lhs, int Rhs)
        {
            return (Lhs > Rhs) ? Lhs : Rhs;
        }

        public static int Min(int Lhs, int Rhs)
        {
            return (Lhs < Rhs) ? Lhs : Rhs;
        }

        public static float Max(float Lhs, float Rhs)
        {
            return (Lhs > Rhs) ? Lhs : Rhs;
        }

        public static float Min(float Lhs, float Rhs)
        {
            return (Lhs < Rhs) ? Lhs : Rhs;
        }


        /// <summary>
        /// Each component is picked separately, so the result can mix both inputs: Max((1,5),(3,2))
        /// gives (3,5).
        /// </summary>
        public static Vector2 Max(Vector2 Lhs, Vector2 Rhs)
        {
            return new Vector2(Max(Lhs.X, Rhs.X), Max(Lhs.Y, Rhs.Y));
        }

        public static Vector4 Max(Vector4 Lhs, Vector4 Rhs)
        {
            return new Vector4(Max(Lhs.X, Rhs.X), Max(Lhs.Y, Rhs.Y), Max(Lhs.Z, Rhs.Z), Max(Lhs.W, Rhs.W));
        }
        public static Vector2 Min(Vector2 Lhs, Vector2 Rhs)
        {
            return new Vector2(Min(Lhs.X, Rhs.X), Min(Lhs.Y, Rhs.Y));
        }

        public static Vector4 Min(Vector4 Lhs, Vector4 Rhs)
        {
            return new Vector4(Min(Lhs.X, Rhs.X), Min(Lhs.Y, Rhs.Y), Min(Lhs.Z, Rhs.Z), Min(Lhs.W, Rhs.W));
        }
    }
}
