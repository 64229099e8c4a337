namespace LorvoTec
{
    //! re-cuts a stream of bit fields into fields of one fixed width, most significant bit first,
    //! one output field per byte
    public class BitChopper
    {
        byte[] m_Output;
        uint m_Count;

        //! width of each output field
        int m_OutBits;

        //! bits taken in but not yet written: the low m_AccBits bits of m_Acc
        uint m_Acc;
        int m_AccBits;

        //! ctor, writes into Output from its start
        public BitChopper(byte[] Output, int Size, int OutBits)
        {
            m_Output = Output;
            m_OutBits = OutBits;
        }

        public void AddByte(byte Value)
        {
            AddValue(Value, 8);
        }

        //! takes the low Bits bits of Value
        public void AddValue(int Value, int Bits)
        {
            m_Acc = (m_Acc << Bits) | ((uint)Value & ((1U << Bits) - 1));
            m_AccBits += Bits;
            while (m_AccBits >= m_OutBits)
            {
                m_AccBits -= m_OutBits;
                m_Output[m_Count++] = (byte)((m_Acc >> m_AccBits) & ((1U << m_OutBits) - 1));
            }
        }

        //! writes the bits left over as one last field, padded with zeros
        public void Flush()
        {
            if (m_AccBits > 0)
            {
                AddValue(0, m_OutBits - m_AccBits);
            }
        }

        //! fields written so far
        public uint OutputByteCount()
        {
            return m_Count;
        }
    }
}
