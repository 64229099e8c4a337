/*
 * Supplies 2D vector helpers and snaps link directions to four axis directions, indexed 0 to 3 as
 * (1,0), (0,-1), (-1,0) and (0,1). MakeLink turns the point LinkAcc into a helper axis at each end
 * of a link, measured in that end's rotated frame.
 */
using System;
using Microsoft.Xna.Framework;
using LorvoTec;

namespace NodeGraphNS
{
    public class NodeHelper
    {
        Vector2[] m_MainDirections;
        public NodeHelper()
        {
            m_MainDirections = new Vector2[4];
            m_MainDirections[0] = new Vector2(1, 0);
            m_MainDirections[1] = new Vector2(0, -1);
            m_MainDirections[2] = new Vector2(-1, 0);
            m_MainDirections[3] = new Vector2(0, 1);
        }

        /// <summary>
        /// Quarter turns: Right maps (1,0) to (0,-1) and Left maps (1,0) to (0,1).
        /// </summary>
        public static Vector2 Right(Vector2 At)
        {
            return new Vector2(At.Y, -At.X);
        }
        public static Vector2 Left(Vector2 At)
        {
            return new Vector2(-At.Y, At.X);
        }
        /// <summary>
        /// Standard rotation by Ang radians; for example, Ang = π/2 maps (1,0) to about (0,1).
        /// </summary>
        public static Vector2 Rotate(Vector2 At, float Ang)
        {
            float sin = (float)Math.Sin(Ang);
            float cos = (float)Math.Cos(Ang);
            return new Vector2(At.X * cos - At.Y * sin, At.X * sin + At.Y * cos);
        }
        /// <summary>
        /// i must be 0 to 3, or the array access throws IndexOutOfRangeException.
        /// </summary>
        public Vector2 Direction(int i)
        {
            return m_MainDirections[i];
        }

        /// <summary>
        /// Picks the axis with the largest positive dot product. Ties keep the lower index, and a
        /// zero vector gives 0.
        /// </summary>
        int DirIndex(Vector2 Vec)
        {
            int Ret = 0;
            float MaxDot = 0;
            for (int i = 0; i < 4; i++)
            {
                float d = Vector2.Dot(m_MainDirections[i], Vec);
                if (d > MaxDot)
                {
                    MaxDot = d;
                    Ret = i;
                }
            }
            return Ret;
        }

        public LinkType MakeLink(Vector2 LinkStart, Vector2 LinkEnd, float RotStart, float RotEnd, Vector2 LinkAcc, out Vector2 HelpStart, out Vector2 HelpEnd)
        {

            Vector2 Dir = LinkAcc - LinkStart;
            // A LinkAcc within 0.01 of the end falls back to (0,1), since a zero vector cannot be
            // normalized into a direction.
            if (Dir.Length() < 0.01f)
            {
                Dir = new Vector2(0, 1);
            }
            Dir.Normalize();
            // Undoes the node's rotation so that the axis is chosen in the node's own frame.
            // Example: start (0,0), LinkAcc (2,1) and RotStart 0 give Dir of about (0.894,0.447).
            // The dots are 0.894, -0.447, -0.894 and 0.447, so the index is 0 and HelpStart is
            // (1,0).
            Dir = Rotate(Dir, -RotStart);
            int Index = 0;
            float MaxDot = 0;
            for (int i = 0; i < 4; i++)
            {
                float d = Vector2.Dot(m_MainDirections[i], Dir);
                if (d > MaxDot)
                {
                    MaxDot = d;
                    Index = i;
                }
            }

            HelpStart = m_MainDirections[Index];

            Dir = LinkAcc - LinkEnd;
            if (Dir.Length() < 0.01f)
            {
                Dir = new Vector2(0, 1);
            }
            Dir.Normalize();
            Dir = Rotate(Dir, -RotEnd);
            Index = 0;
            MaxDot = 0;
            for (int i = 0; i < 4; i++)
            {
                float d = Vector2.Dot(m_MainDirections[i], Dir);
                if (d > MaxDot)
                {
                    MaxDot = d;
                    Index = i;
                }
            }
            HelpEnd = m_MainDirections[Index];
            // The chosen axes are left in the local frames, and the result is always Curved.
            return LinkType.Curved;
        }
    }
}
