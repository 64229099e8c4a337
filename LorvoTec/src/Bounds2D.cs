/*
 * Axis-aligned 2D rectangle stored as its lowest corner Min and highest corner Max; it is grown
 * point by point and tested against points or other rectangles, and every test counts the edges as
 * inside.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace LorvoTec
{
    public struct Bounds2D
    {
        public Vector2 Min;
        public Vector2 Max;


        public Bounds2D(Vector2 min, Vector2 max)
        {
            Min = min;
            Max = max;
        }


        public Vector2 Centre()
        {
            // For example, Min (0,0) and Max (4,2) give (2,1).
            return (Min + Max) * 0.5f;
        }

        /// <summary>
        /// Sets Min above Max so the box holds nothing, and the first Accumulate then puts both
        /// corners on that point: after Accumulate((3,4)), Min and Max are both (3,4).
        /// </summary>
        public void Invalidate()
        {
            Min = new Vector2(10000.0f, 10000.0f);
            Max = new Vector2(-10000.0f, -10000.0f);
        }

        public void Accumulate(Vector2 pt)
        {
            Min = MathsHelp.Min(Min, pt);
            Max = MathsHelp.Max(Max, pt);
        }

        public bool IsInside(Vector2 pt)
        {
            if (pt.X < Min.X) return false;
            if (pt.X > Max.X) return false;
            if (pt.Y < Min.Y) return false;
            if (pt.Y > Max.Y) return false;
            return true;
        }

        /// <summary>
        /// The comparisons are strict, so rectangles that only share an edge (Max.X 5, Rhs.Min.X 5)
        /// still intersect.
        /// </summary>
        public bool Intersects(Bounds2D Rhs)
        {
            if (Rhs.Min.X > Max.X) return false;
            if (Rhs.Min.Y > Max.Y) return false;
            if (Min.X > Rhs.Max.X) return false;
            if (Min.Y > Rhs.Max.Y) return false;

            // no test separates them, so its a hit

            return true;
        }

        public bool IsInside(Bounds2D Rhs)
        {
            if (Rhs.Min.X < Min.X) return false;
            if (Rhs.Max.X > Max.X) return false;
            if (Rhs.Min.Y < Min.Y) return false;
            if (Rhs.Max.Y > Max.Y) return false;
            return true;
        }

        private float CalculateArea()
        {
            Vector2 dim = (Max - Min);
            return dim.X * dim.Y;
        }
    }

}
