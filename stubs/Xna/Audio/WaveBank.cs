// Stand-in for XNA Framework 3.1: WaveBank (the bank file is not read).
namespace Microsoft.Xna.Framework.Audio
{
    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }
    }
}
