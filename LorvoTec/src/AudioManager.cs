using System.Threading;
using Microsoft.Xna.Framework.Audio;

namespace LorvoTec
{
    //! plays the game's music and effects through XACT
    public class AudioManager
    {
        //! singleton
        static AudioManager Inst;

        //! folder of the audio files
        string m_Path;

        //! XACT engine, made by Initialise
        AudioEngine m_Engine;

        //! banks, made by LoadBanks
        WaveBank m_WaveBank;
        SoundBank m_SoundBank;

        //! set once the banks are loaded
        ManualResetEvent m_BanksLoaded;

        //! the music playing, if any
        Cue m_MusicCue;

        //! singleton
        public static AudioManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new AudioManager();
            }
            return Inst;
        }

        //! ctor
        public AudioManager()
        {
            m_BanksLoaded = new ManualResetEvent(false);
        }

        //! start the engine with the settings file in Path
        public void Initialise(string Path, string SettingsFile)
        {
            m_Path = Path;
            m_Engine = new AudioEngine(Path + SettingsFile);
        }

        //! load the wave and sound banks; may run on a loader thread
        public void LoadBanks()
        {
            m_WaveBank = new WaveBank(m_Engine, m_Path + "Wave Bank.xwb");
            m_SoundBank = new SoundBank(m_Engine, m_Path + "Sound Bank.xsb");
            m_BanksLoaded.Set();
        }

        //! block until LoadBanks has run
        public void WaitForBanks()
        {
            m_BanksLoaded.WaitOne();
        }

        //! start the logo music, once the banks are there
        public void StartLogo(string CueName)
        {
            WaitForBanks();
            StartMusic(CueName);
        }

        //! stop the music playing and start another
        public void StartMusic(string CueName)
        {
            if (m_MusicCue != null)
                m_MusicCue.Stop(AudioStopOptions.AsAuthored);
            m_MusicCue = m_SoundBank.GetCue(CueName);
            m_MusicCue.Play();
        }

        //! pitch of the music playing, 1 as authored
        public void SetMusicPitch(float Pitch)
        {
            if (m_MusicCue != null)
                m_MusicCue.SetVariable("Pitch", Pitch);
        }

        //! depth of the music playing, 0 for the plain mix
        public void SetMusicDepth(float Depth)
        {
            if (m_MusicCue != null)
                m_MusicCue.SetVariable("Depth", Depth);
        }

        //! volume of the music category
        public void SetMusicVolume(float Volume)
        {
            m_Engine.GetCategory("Music").SetVolume(Volume);
        }

        //! volume of the default category, the effects
        public void SetDefaultVolume(float Volume)
        {
            m_Engine.GetCategory("Default").SetVolume(Volume);
        }

        //! play an effect and forget it
        public void PlayFX(string CueName)
        {
            m_SoundBank.PlayCue(CueName);
        }

        //! play an effect; the cue is returned so that it can be changed or stopped
        public Cue PlayFXCue(string CueName)
        {
            Cue Sound = m_SoundBank.GetCue(CueName);
            Sound.Play();
            return Sound;
        }

        //! play an effect panned from -100 (left) to 100 (right)
        public Cue PlayFXCuePan(string CueName, int Pan)
        {
            Cue Sound = m_SoundBank.GetCue(CueName);
            Sound.SetVariable("Pan", Pan);
            Sound.Play();
            return Sound;
        }
    }
}
