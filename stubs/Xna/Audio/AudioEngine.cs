// Stand-in for XNA Framework 3.1: AudioEngine (XACT; accepts the calls, plays nothing).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine : IDisposable
    {
        Dictionary<string, AudioCategory> m_Categories = new Dictionary<string, AudioCategory>();
        Dictionary<string, float> m_Variables = new Dictionary<string, float>();

        //! the settings file (.xgs) is not read
        public AudioEngine(string settingsFile)
        {
            SettingsFile = settingsFile;
        }

        internal string SettingsFile { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Update()
        {
        }

        //! a category asked for by name; it keeps the volume set on it
        public AudioCategory GetCategory(string name)
        {
            AudioCategory category;
            if (!m_Categories.TryGetValue(name, out category))
            {
                category = new AudioCategory(name);
                m_Categories[name] = category;
            }
            return category;
        }

        public float GetGlobalVariable(string name)
        {
            float value;
            m_Variables.TryGetValue(name, out value);
            return value;
        }

        public void SetGlobalVariable(string name, float value)
        {
            m_Variables[name] = value;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
