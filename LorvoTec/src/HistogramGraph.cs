/*
 * Holds a fixed number of float samples in a ring buffer and draws them, oldest to newest, as a
 * line graph with a white frame through the shared Debug 2D line batch. AddValue overwrites the
 * slot at the write position and then moves it on, so once the buffer is full it holds the latest
 * MaxValues samples.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //Useful for showing time data (framerate)
    //not that useful for long term stats since it stores a small buffer that wraps around
    public class HistogramGraph
    {
        private float[] m_Values;
        private int m_MaxValues;
        /// <summary>
        /// The next slot to write; once the buffer has filled, this is also the oldest sample.
        /// </summary>
        private int m_CurrentWritePos;

        public HistogramGraph(int MaxValues)
        {
            m_Values = new float[MaxValues];
            m_CurrentWritePos = 0;
            m_MaxValues = MaxValues;
        }


        /// <summary>
        /// Fills every slot but leaves the write position where it is.
        /// </summary>
        public void Clear(float Value)
        {
            for (int i = 0; i < m_MaxValues; i++)
            {
                m_Values[i] = Value;
            }
        }

        /// <summary>
        /// Wraps forward: with 4 slots, 3 goes to 0.
        /// </summary>
        public int IncPos(int Pos)
        {
            return Pos >= m_MaxValues - 1 ? 0 : Pos + 1;
        }

        public int DecPos(int Pos)
        {
            return Pos == 0 ? m_MaxValues - 1 : Pos - 1;
        }

        public void AddValue(float Val)
        {
            m_Values[m_CurrentWritePos] = Val;
            m_CurrentWritePos = IncPos(m_CurrentWritePos);
        }

        public void Draw(Vector2 Origin, Vector2 Scale, float MaxValue)
        {
            float X = Origin.X;
            // Each step moves DX to the right, so N samples give N-1 segments spanning (N-1)/N of
            // Scale.X, and a sample equal to MaxValue reaches the top edge of the frame.
            float DX = Scale.X / m_MaxValues;
            float SY = Scale.Y / MaxValue;
            int Pos = m_CurrentWritePos;

            float PrevY = m_Values[Pos] * SY;
            // Screen Y grows downward, so Origin is the bottom-left corner and larger values are
            // drawn higher.
            Vector2 PrevPos = new Vector2(X, Origin.Y - PrevY);
            Pos = IncPos(Pos);
            while (Pos != m_CurrentWritePos)
            {
                float CurrentY = m_Values[Pos] * SY;
                X += DX;
                Vector2 CurrentPos = new Vector2(X, Origin.Y - CurrentY);
                LorvoTec.Debug.GetInstance().AddLine2D(PrevPos, CurrentPos, Color.AliceBlue);
                PrevPos = CurrentPos;
                Pos = IncPos(Pos);
            }

            // add A border
            Vector2 O = Origin;
            Vector2 V1 = O - new Vector2(0.0f, Scale.Y);
            Vector2 V2 = V1 + new Vector2(Scale.X, 0.0f);
            Vector2 V3 = O + new Vector2(Scale.X, 0.0f);
            LorvoTec.Debug.GetInstance().AddLine2D(O, V1, Color.White);
            LorvoTec.Debug.GetInstance().AddLine2D(V1, V2, Color.White);
            LorvoTec.Debug.GetInstance().AddLine2D(V2, V3, Color.White);
            LorvoTec.Debug.GetInstance().AddLine2D(V3, O, Color.White);
        }
    }
}
