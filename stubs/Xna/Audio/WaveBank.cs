// Stand-in for XNA Framework 3.1: WaveBank (the bank file is not read).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }

        public WaveBank(AudioEngine audioEngine, string streamingWaveBankFilename, int offset, short packetsize)
        {
        }

        public bool IsPrepared { get { return true; } }
        public bool IsInUse { get { return false; } }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
