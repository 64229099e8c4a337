using System.Text;

namespace LorvoTec
{
    //! builds display text from numbers and strings into one reused buffer
    public class StringFormat
    {
        //! shared pool of formats for short-lived use
        public static PoolAllocator<StringFormat> Pool = new PoolAllocator<StringFormat>(8, 4);

        //! the text built so far
        StringBuilder m_Buffer;

        //! ctor: empty text
        public StringFormat()
        {
            m_Buffer = new StringBuilder(64);
        }

        //! empty the text
        public void Reset()
        {
            m_Buffer.Length = 0;
        }

        //! add an int, padded with leading zeros to Digits digits (-1: no padding)
        public void AddFormatInt(int Value, int Digits = -1)
        {
            if (Value < 0)
            {
                m_Buffer.Append('-');
                Value = -Value;
            }
            string digits = Value.ToString();
            for (int i = digits.Length; i < Digits; i++)
            {
                m_Buffer.Append('0');
            }
            m_Buffer.Append(digits);
        }

        //! add a string
        public void AddFormatString(string Text)
        {
            m_Buffer.Append(Text);
        }

        //! add a time in seconds: "m:ss" with Minutes set, else "s.hh" (seconds and hundredths)
        public void AddFormatTime(float Seconds, bool Minutes)
        {
            if (Minutes)
            {
                int whole = (int)Seconds;
                AddFormatInt(whole / 60, -1);
                m_Buffer.Append(':');
                AddFormatInt(whole % 60, 2);
            }
            else
            {
                int hundredths = (int)(Seconds * 100.0f);
                AddFormatInt(hundredths / 100, -1);
                m_Buffer.Append('.');
                AddFormatInt(hundredths % 100, 2);
            }
        }

        //! set the text to Prefix followed by Value
        public void Format(string Prefix, int Value)
        {
            Reset();
            AddFormatString(Prefix);
            AddFormatInt(Value, -1);
        }

        //! the text built
        public StringBuilder c_str()
        {
            return m_Buffer;
        }
    }
}
