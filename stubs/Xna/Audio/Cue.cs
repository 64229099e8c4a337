// Stand-in for XNA Framework 3.1: Cue (silent; tracks playing and stopped).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class Cue
    {
        bool m_Stopped;

        internal Cue()
        {
        }

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            if (IsPlaying || m_Stopped)
            {
                throw new InvalidOperationException("Cue has already been played.");
            }
            IsPlaying = true;
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        /// <summary>
        /// Options are ignored: the cue stops at once, unlike XNA, whose AsAuthored stop lets it
        /// play out.
        /// </summary>
        public void Stop(AudioStopOptions options)
        {
            IsPlaying = false;
            m_Stopped = true;
        }

        public void SetVariable(string name, float value)
        {
        }
    }
}
