// Stand-in for XNA Framework 3.1: the IAsyncResult the Guide hands back (not an XNA type).
using System;
using System.Threading;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    //! a Guide operation completes at once, within its Begin call, but for a keyboard at the terminal
    internal sealed class GuideAsyncResult : IAsyncResult
    {
        ManualResetEvent m_Handle;
        volatile bool m_IsCompleted;
        bool m_Pending;

        public GuideAsyncResult(object result, object asyncState)
        {
            Result = result;
            AsyncState = asyncState;
        }

        //! one that completes later, when its Result is set and Complete is called
        public GuideAsyncResult(object asyncState)
        {
            AsyncState = asyncState;
            m_Pending = true;
        }

        public object Result { get; set; }
        public object AsyncState { get; private set; }
        public bool CompletedSynchronously { get { return !m_Pending; } }

        //! the game polls it each frame, so a pending keyboard reads the keys typed meanwhile
        public bool IsCompleted
        {
            get
            {
                if (!m_IsCompleted)
                {
                    TerminalPad.Poll();
                }
                return m_IsCompleted;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (m_Handle == null)
                {
                    m_Handle = new ManualResetEvent(m_IsCompleted);
                }
                return m_Handle;
            }
        }

        //! runs the caller's callback, like a finished guide would
        public IAsyncResult Complete(AsyncCallback callback)
        {
            m_IsCompleted = true;
            if (m_Handle != null)
            {
                m_Handle.Set();
            }
            if (callback != null)
            {
                callback(this);
            }
            return this;
        }
    }
}
