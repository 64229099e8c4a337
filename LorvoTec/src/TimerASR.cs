namespace LorvoTec
{
    //! an attack, sustain, release envelope: the value rises 0 to 1, holds at 1, falls back to 0
    public class TimerASR
    {
        //! seconds of each phase
        float m_Attack;
        float m_Sustain;
        float m_Release;

        //! seconds counted so far
        float m_Elapsed;

        //! ctor: phases in seconds
        public TimerASR(float Attack, float Sustain, float Release)
        {
            m_Attack = Attack;
            m_Sustain = Sustain;
            m_Release = Release;
            m_Elapsed = 0.0f;
        }

        //! count fDeltaTime seconds
        public void Update(float fDeltaTime)
        {
            m_Elapsed += fDeltaTime;
        }

        //! the envelope's value now, 0 to 1
        public float Value()
        {
            if (m_Elapsed < m_Attack)
                return m_Elapsed / m_Attack;
            float t = m_Elapsed - m_Attack;
            if (t < m_Sustain)
                return 1.0f;
            t -= m_Sustain;
            if (t < m_Release)
                return 1.0f - t / m_Release;
            return 0.0f;
        }

        //! how far through the whole envelope, 0 to 1
        public float Progress()
        {
            return IsFinished() ? 1.0f : m_Elapsed / (m_Attack + m_Sustain + m_Release);
        }

        //! whether all three phases are over
        public bool IsFinished()
        {
            return m_Elapsed >= m_Attack + m_Sustain + m_Release;
        }
    }
}
