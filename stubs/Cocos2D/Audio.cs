// Stands in for CocosDenshion (CCSimpleAudioEngine). Plays nothing: it keeps the state of the background music
// (which file, playing, paused) and gives each sound effect played an id.
namespace CocosDenshion
{
    public class CCSimpleAudioEngine
    {
        private static CCSimpleAudioEngine sharedEngine;

        private string musicFile;
        private bool musicPlaying;
        private bool musicPaused;
        private int nextEffectId = 1;

        public static CCSimpleAudioEngine SharedEngine
        {
            get { return sharedEngine ?? (sharedEngine = new CCSimpleAudioEngine()); }
        }

        public bool IsBackgroundMusicPlaying()
        {
            return musicPlaying && !musicPaused;
        }

        public bool IsBackgroundMusicPaused()
        {
            return musicPlaying && musicPaused;
        }

        public void PlayBackgroundMusic(string pszFilePath, bool bLoop)
        {
            // bLoop is ignored, so the music stays playing until stopped, whereas in the engine a
            // track that doesn't loop stops at its end.
            musicFile = pszFilePath;
            musicPlaying = true;
            musicPaused = false;
        }

        public void PauseBackgroundMusic()
        {
            if (musicPlaying)
            {
                musicPaused = true;
            }
        }

        public void ResumeBackgroundMusic()
        {
            musicPaused = false;
        }

        public void RewindBackgroundMusic()
        {
            if (musicFile != null)
            {
                musicPlaying = true;
                musicPaused = false;
            }
        }

        public void StopBackgroundMusic()
        {
            musicPlaying = false;
            musicPaused = false;
        }

        public void PreloadEffect(string pszFilePath)
        {
        }

        /// <summary>Returns the effect's id.</summary>
        public int PlayEffect(string pszFilePath, bool bLoop)
        {
            return nextEffectId++;
        }

        public void StopEffect(int nSoundId)
        {
        }
    }
}
