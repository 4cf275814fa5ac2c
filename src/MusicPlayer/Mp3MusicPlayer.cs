using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace MusicPlayer
{
    /// <summary>
    /// Plays a list of tracks one after another, loaded through SoundManager.
    /// </summary>
    public static class Mp3MusicPlayer
    {
        static List<string> m_songs = new List<string>();
        static SoundEffectInstance m_current;
        static int m_iIndex;
        static bool m_bShuffle;
        static bool m_bRepeat;

        /// <summary>
        /// Replaces the playing list and starts it; shuffle picks each track at random, and repeat
        /// starts the list again after as many tracks as it holds.
        /// </summary>
        public static void Initialize(List<string> songs, bool shuffle, bool repeat)
        {
            if (m_current != null)
            {
                m_current.Stop();
            }
            m_songs = new List<string>(songs);
            m_bShuffle = shuffle;
            m_bRepeat = repeat;
            m_iIndex = -1;
            PlayNext();
        }

        /// <summary>
        /// Starts the next track once the current one has ended.
        /// </summary>
        public static void Update()
        {
            if (m_current != null && m_current.State == SoundState.Stopped)
            {
                PlayNext();
            }
        }

        static void PlayNext()
        {
            m_current = null;
            m_iIndex++;
            if (m_iIndex >= m_songs.Count)
            {
                if (!m_bRepeat || m_songs.Count == 0)
                {
                    return;
                }
                m_iIndex = 0;
            }
            int track = m_bShuffle ? RandomGen.GetRandInt(0, m_songs.Count) : m_iIndex;
            m_current = SoundManager.GetSoundEffect(m_songs[track]).CreateInstance();
            m_current.Play();
        }
    }
}
