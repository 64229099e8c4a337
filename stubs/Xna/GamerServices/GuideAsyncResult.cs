// Stand-in for XNA Framework 3.1: the finished IAsyncResult the Guide hands back (not an XNA type).
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    //! every Guide operation here completes at once, within its Begin call
    internal sealed class GuideAsyncResult : IAsyncResult
    {
        ManualResetEvent m_Handle;

        public GuideAsyncResult(object result, object asyncState)
        {
            Result = result;
            AsyncState = asyncState;
        }

        public object Result { get; private set; }
        public object AsyncState { get; private set; }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (m_Handle == null)
                {
                    m_Handle = new ManualResetEvent(true);
                }
                return m_Handle;
            }
        }

        //! runs the caller's callback, like a finished guide would
        public IAsyncResult Complete(AsyncCallback callback)
        {
            if (callback != null)
            {
                callback(this);
            }
            return this;
        }
    }
}
