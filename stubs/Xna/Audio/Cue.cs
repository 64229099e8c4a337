// Stand-in for XNA Framework 3.1: Cue (silent; tracks playing, paused and stopped, keeps its variables).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public class Cue : IDisposable
    {
        Dictionary<string, float> m_Variables = new Dictionary<string, float>();

        internal Cue(string name)
        {
            Name = name;
            IsPrepared = true;
        }

        public string Name { get; private set; }
        public bool IsPrepared { get; private set; }
        public bool IsPreparing { get { return false; } }
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsStopped { get; private set; }
        public bool IsStopping { get { return false; } }
        public bool IsCreated { get { return true; } }
        public bool IsDisposed { get; private set; }

        public void Play()
        {
            if (IsPlaying || IsStopped)
            {
                throw new InvalidOperationException("Cue has already been played.");
            }
            IsPrepared = false;
            IsPlaying = true;
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                IsPaused = true;
            }
        }

        public void Resume()
        {
            IsPaused = false;
        }

        public void Stop(AudioStopOptions options)
        {
            IsPlaying = false;
            IsPaused = false;
            IsStopped = true;
        }

        public float GetVariable(string name)
        {
            float value;
            m_Variables.TryGetValue(name, out value);
            return value;
        }

        public void SetVariable(string name, float value)
        {
            m_Variables[name] = value;
        }

        public void Dispose()
        {
            IsDisposed = true;
            IsPlaying = false;
        }
    }
}
