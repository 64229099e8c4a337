using Microsoft.Xna.Framework;

namespace LorvoTec
{
    //! cubic Bezier curve in the plane: m_P[0] start, m_P[1] and m_P[2] handles, m_P[3] end
    public class Curve2
    {
        //! the four control points
        public Vector2[] m_P;

        //! ctor
        public Curve2()
        {
            m_P = new Vector2[4];
        }

        //! point at parameter t, 0 at the start, 1 at the end
        public Vector2 GetPoint(float t)
        {
            float u = 1.0f - t;
            return m_P[0] * (u * u * u) + m_P[1] * (3.0f * u * u * t) + m_P[2] * (3.0f * u * t * t) + m_P[3] * (t * t * t);
        }

        //! unit direction of travel at parameter t
        public Vector2 GetTangent(float t)
        {
            float u = 1.0f - t;
            Vector2 Tangent = (m_P[1] - m_P[0]) * (3.0f * u * u) + (m_P[2] - m_P[1]) * (6.0f * u * t) + (m_P[3] - m_P[2]) * (3.0f * t * t);
            Tangent.Normalize();
            return Tangent;
        }

        //! length along the curve from parameter From to To, summed over Steps straight pieces
        public float GetLength(float From, float To, int Steps)
        {
            float Length = 0.0f;
            Vector2 Last = GetPoint(From);
            for (int i = 1; i <= Steps; i++)
            {
                Vector2 Point = GetPoint(From + (To - From) * i / Steps);
                Length += (Point - Last).Length();
                Last = Point;
            }
            return Length;
        }
    }
}
