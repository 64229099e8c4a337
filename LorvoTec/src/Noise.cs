using System;

namespace LorvoTec
{
    //! smooth one-dimensional gradient noise and its fractal sum
    public class Noise
    {
        //! lattice size; the noise repeats every TableSize units
        const int TableSize = 256;

        //! slope of the noise at each whole number, in -1..1
        float[] m_Gradients;

        //! ctor; every instance gives the same noise
        public Noise()
        {
            Random Rand = new Random(0);
            m_Gradients = new float[TableSize];
            for (int i = 0; i < TableSize; i++)
            {
                m_Gradients[i] = (float)(Rand.NextDouble() * 2.0 - 1.0);
            }
        }

        //! noise at x, in -1..1, 0 at every whole number
        float Sample(float x)
        {
            int i = (int)Math.Floor(x);
            float f = x - i;
            float a = m_Gradients[i & (TableSize - 1)] * f;
            float b = m_Gradients[(i + 1) & (TableSize - 1)] * (f - 1.0f);
            // Quintic fade, so the slope and the curvature are continuous across whole numbers.
            float s = f * f * f * (f * (f * 6.0f - 15.0f) + 10.0f);
            // a + (b - a) * s stays within +-0.5, so doubling gives -1..1.
            return 2.0f * (a + (b - a) * s);
        }

        //! fractal Brownian motion: Octaves layers of noise, each at twice the frequency and half
        //! the weight of the one before, divided by the total weight, so in -1..1
        public float SampleFMB(float x, int Octaves)
        {
            float Sum = 0.0f;
            float Weight = 1.0f;
            float TotalWeight = 0.0f;
            for (int o = 0; o < Octaves; o++)
            {
                Sum += Sample(x) * Weight;
                TotalWeight += Weight;
                x *= 2.0f;
                Weight *= 0.5f;
            }
            return Sum / TotalWeight;
        }
    }
}
