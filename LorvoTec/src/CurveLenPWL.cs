namespace LorvoTec
{
    //! piecewise linear table of length along a Curve2, to turn a distance travelled into the
    //! curve parameter, so that things move along the curve at an even speed
    public class CurveLenPWL
    {
        //! number of pieces
        int m_Samples;

        //! length along the curve at parameter i / m_Samples
        float[] m_Lengths;

        //! ctor, with the number of pieces the curve is cut into
        public CurveLenPWL(int Samples)
        {
            m_Samples = Samples;
            m_Lengths = new float[Samples + 1];
        }

        //! measure a curve
        public void SetCurve(Curve2 Curve)
        {
            for (int i = 1; i <= m_Samples; i++)
            {
                m_Lengths[i] = m_Lengths[i - 1] + Curve.GetLength((float)(i - 1) / m_Samples, (float)i / m_Samples, 1);
            }
        }

        //! curve parameter at Distance along the curve, 0 before the start and 1 past the end
        public float Remap(float Distance)
        {
            if (Distance <= 0.0f)
                return 0.0f;

            for (int i = 1; i <= m_Samples; i++)
            {
                if (Distance < m_Lengths[i])
                {
                    float Piece = (Distance - m_Lengths[i - 1]) / (m_Lengths[i] - m_Lengths[i - 1]);
                    return (i - 1 + Piece) / m_Samples;
                }
            }
            return 1.0f;
        }
    }
}
