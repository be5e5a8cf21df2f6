// Stands in for CocosDenshion (CCSimpleAudioEngine). Plays nothing: it keeps the state of the background music
// (which file, playing, paused) and of the sound effects (ids of looping effects that are "playing").
using System.Collections.Generic;

namespace CocosDenshion
{
    public class CCSimpleAudioEngine
    {
        private static CCSimpleAudioEngine sharedEngine;

        private string musicFile;
        private bool musicPlaying;
        private bool musicPaused;
        private readonly HashSet<string> preloadedEffects = new HashSet<string>();
        private readonly Dictionary<int, string> loopingEffects = new Dictionary<int, string>();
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
            preloadedEffects.Add(pszFilePath);
        }

        /// <summary>Returns the effect's id; a looping effect stays "playing" until StopEffect.</summary>
        public int PlayEffect(string pszFilePath, bool bLoop)
        {
            int id = nextEffectId++;
            if (bLoop)
            {
                loopingEffects[id] = pszFilePath;
            }
            return id;
        }

        public void StopEffect(int nSoundId)
        {
            loopingEffects.Remove(nSoundId);
        }
    }
}
