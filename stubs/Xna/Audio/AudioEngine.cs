// Stand-in for XNA Framework 3.1: AudioEngine (XACT; accepts the calls, plays nothing).
namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine
    {
        //! the settings file (.xgs) is not read
        public AudioEngine(string settingsFile)
        {
        }

        public AudioCategory GetCategory(string name)
        {
            return new AudioCategory();
        }
    }
}
