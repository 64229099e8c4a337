namespace LorvoTec
{
    //! range coder for values that each lie in a known range [0, Range): a 32-bit window of the
    //! code's low end is kept, and its top byte goes out whenever the range falls below 2^24.
    //! RangeDecoder reads the values back in the same order with the same ranges.
    public class RangeCoder
    {
        //! the window is renormalised when the range falls below this
        public const uint Top = 1U << 24;

        //! output bytes
        byte[] m_Buffer;
        uint m_Pos;

        //! low end of the code in the window; bit 32 is a carry into the bytes already out
        ulong m_Low;
        uint m_Range;

        //! ctor, writes into Buffer from its start
        public RangeCoder(byte[] Buffer, uint Size)
        {
            m_Buffer = Buffer;
            m_Range = 0xFFFFFFFF;
        }

        //! codes Value, which must be below Range (Range at most 2^24)
        public void Pack(uint Value, uint Range)
        {
            m_Range /= Range;
            m_Low += (ulong)Value * m_Range;
            Carry();
            while (m_Range < Top)
            {
                m_Buffer[m_Pos++] = (byte)(m_Low >> 24);
                m_Low = (m_Low << 8) & 0xFFFFFFFF;
                m_Range <<= 8;
            }
        }

        //! adds a carry out of the window to the bytes already written
        void Carry()
        {
            if (m_Low > 0xFFFFFFFF)
            {
                uint i = m_Pos;
                do
                {
                    i--;
                    m_Buffer[i]++;
                }
                while (m_Buffer[i] == 0);
                m_Low &= 0xFFFFFFFF;
            }
        }

        //! ends the code with as few bytes as possible: the decoder reads zeros past the end, and
        //! the low end rounded up to a whole top byte is still inside the range (range >= Top)
        public void Flush()
        {
            if (m_Low != 0)
            {
                m_Low = (m_Low + Top - 1) & ~(ulong)(Top - 1);
                Carry();
                if (m_Low != 0)
                {
                    m_Buffer[m_Pos++] = (byte)(m_Low >> 24);
                }
            }
        }

        //! bytes written so far
        public uint GetNumBytesOut()
        {
            return m_Pos;
        }
    }
}
