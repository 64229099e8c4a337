// Stand-in for XNA Framework 3.1: AudioCategory (keeps its volume and pause state).
namespace Microsoft.Xna.Framework.Audio
{
    public struct AudioCategory
    {
        sealed class Settings
        {
            public float Volume = 1.0f;
            public bool Paused;
        }

        readonly Settings m_Settings;

        internal AudioCategory(string name)
        {
            Name = name;
            m_Settings = new Settings();
        }

        public string Name { get; private set; }

        internal float Volume { get { return m_Settings.Volume; } }

        public void SetVolume(float volume)
        {
            m_Settings.Volume = volume;
        }

        public void Pause()
        {
            m_Settings.Paused = true;
        }

        public void Resume()
        {
            m_Settings.Paused = false;
        }

        public void Stop(AudioStopOptions options)
        {
        }
    }
}
