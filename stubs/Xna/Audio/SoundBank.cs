// Stand-in for XNA Framework 3.1: SoundBank (hands out silent cues of any name).
namespace Microsoft.Xna.Framework.Audio
{
    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        //! a new cue, not yet playing
        public Cue GetCue(string name)
        {
            return new Cue();
        }

        public void PlayCue(string name)
        {
        }
    }
}
