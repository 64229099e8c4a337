namespace LorvoTec
{
    //! counts time up to a set length
    public class Timer
    {
        //! length in seconds
        float m_Length;

        //! seconds counted so far
        float m_Elapsed;

        //! ctor: a timer of Length seconds, at its start
        public Timer(float Length)
        {
            m_Length = Length;
            m_Elapsed = 0.0f;
        }

        //! count fDeltaTime seconds
        public void Update(float fDeltaTime)
        {
            m_Elapsed += fDeltaTime;
        }

        //! how far through, 0 to 1
        public float Progress()
        {
            return IsFinished() ? 1.0f : m_Elapsed / m_Length;
        }

        //! whether the length has been reached
        public bool IsFinished()
        {
            return m_Elapsed >= m_Length;
        }

        //! seconds counted, up to the length
        public float TimeElapsed()
        {
            return IsFinished() ? m_Length : m_Elapsed;
        }

        //! seconds to go, down to 0
        public float TimeLeft()
        {
            return m_Length - TimeElapsed();
        }
    }
}
