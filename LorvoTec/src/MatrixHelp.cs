/*
 * Helpers that build an orientation matrix from a direction and turn or rotate 2D vectors.
 */
using System;
using Microsoft.Xna.Framework;

namespace LorvoTec
{
    public class MatrixHelp
    {
        /// <summary>
        /// At is a direction, not a target point: it becomes the normalized Forward row, Right is
        /// Forward crossed with the negated Up, and the new Up is Forward crossed with Right; if At
        /// is parallel to Up, that cross product is zero and normalizing it gives NaN.
        /// </summary>
        public static Matrix LookAt(Vector3 Position, Vector3 At, Vector3 Up)
        {
            Matrix Inst = Matrix.Identity;
            At.Normalize();

            Inst.Forward = At;
            Inst.Right = Vector3.Cross(Inst.Forward, -Up);
            Vector3 NormRight = Inst.Right;
            NormRight.Normalize();
            Inst.Right = NormRight;
            Inst.Up = Vector3.Cross(Inst.Forward, Inst.Right);
            Inst.Up.Normalize();
            Inst.Translation = Position;      //take care of the fourth row

            return Inst;
        }

        public static Vector2 Right2D(Vector2 At)
        {
            return new Vector2(At.Y, -At.X);
        }

        public static Vector2 Left2D(Vector2 At)
        {
            return new Vector2(-At.Y, At.X);
        }

        /// <summary>
        /// Ang is in radians, and positive angles turn counterclockwise, so (1,0) rotated by π/2
        /// gives about (0,1).
        /// </summary>
        public static Vector2 Rotate2D(Vector2 At, float Ang)
        {
            float SinA = (float)Math.Sin(Ang);
            float CosA = (float)Math.Cos(Ang);

            return new Vector2(At.X * CosA - At.Y * SinA, At.X * SinA + At.Y * CosA);
        }

    }
}
