// Stand-in for XNA Framework 3.1: SoundBank (hands out silent cues of any name).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        public bool IsInUse { get { return false; } }
        public bool IsDisposed { get; private set; }

        //! a new cue, prepared and not yet playing
        public Cue GetCue(string name)
        {
            return new Cue(name);
        }

        public void PlayCue(string name)
        {
            new Cue(name).Play();
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
