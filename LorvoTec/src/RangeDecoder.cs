namespace LorvoTec
{
    //! reads back the values written by RangeCoder, in the same order and with the same ranges
    public class RangeDecoder
    {
        //! input bytes; past Size the input reads as zeros
        byte[] m_Buffer;
        uint m_Size;
        uint m_Pos;

        //! the code less the low end, in the same 32-bit window as the coder's
        uint m_Code;
        uint m_Range;

        //! set once a value came out at or above its range, which a coded input never gives
        bool m_Overflow;

        //! ctor, reads the first four bytes
        public RangeDecoder(byte[] Buffer, uint Size)
        {
            m_Buffer = Buffer;
            m_Size = Size;
            m_Range = 0xFFFFFFFF;
            for (int i = 0; i < 4; i++)
            {
                m_Code = (m_Code << 8) | NextByte();
            }
        }

        uint NextByte()
        {
            return (m_Pos < m_Size) ? m_Buffer[m_Pos++] : 0U;
        }

        //! decodes the next value, coded with the same Range
        public uint Unpack(uint Range)
        {
            m_Range /= Range;
            uint Value = m_Code / m_Range;
            if (Value >= Range)
            {
                m_Overflow = true;
            }
            m_Code -= Value * m_Range;
            while (m_Range < RangeCoder.Top)
            {
                m_Code = (m_Code << 8) | NextByte();
                m_Range <<= 8;
            }
            return Value;
        }

        //! true once the input has proved not to be a code
        public bool IsOverflow()
        {
            return m_Overflow;
        }
    }
}
