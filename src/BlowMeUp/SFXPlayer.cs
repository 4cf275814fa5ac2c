/*
 * Plays short sound effects in five categories, each with its own millisecond cooldown, so rapid
 * repeat requests are dropped rather than stacked. Init must run first, because it builds the clip
 * lists that the Play methods index into. Update is meant to run once per frame and counts each
 * positive timer down by that frame's elapsed milliseconds. Each Play method checks its category's
 * timer, queues a randomly chosen clip from that category's list through SoundManager, and then
 * restarts the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;

namespace BlowMeUp
{
    public static class SFXPlayer
    {
        static List<SoundEffect> m_cows;
        static List<SoundEffect> m_chickens;
        static List<SoundEffect> m_glass;
        static List<SoundEffect> m_phase;
        static List<SoundEffect> m_explosions;

        /// <summary>
        /// Cooldowns in milliseconds. Zero or below means the category may play again, and the
        /// static default of 0 lets the first call in each category play at once.
        /// </summary>
        static int m_cowTimer;
        static int m_chickenTimer;
        static int m_glassTimer;
        static int m_phaseTimer;
        static int m_explosionsTimer;

        // Sound effect functions
        public static void Init()
        {
            m_cows = new List<SoundEffect>();
            m_chickens = new List<SoundEffect>();
            m_glass = new List<SoundEffect>();
            m_phase = new List<SoundEffect>();
            m_explosions = new List<SoundEffect>();

            m_cows.Add(SoundManager.GetSoundEffect("sfx/fsound/63618_fieldrec_Cow_1"));
            m_cows.Add(SoundManager.GetSoundEffect("sfx/fsound/63618_fieldrec_Cow_2"));
            m_chickens.Add(SoundManager.GetSoundEffect("sfx/fsound/24967_farmrec_chicken_1"));
            m_chickens.Add(SoundManager.GetSoundEffect("sfx/fsound/24967_farmrec_chicken_2"));
            m_chickens.Add(SoundManager.GetSoundEffect("sfx/fsound/24967_farmrec_chicken_3"));
            m_glass.Add(SoundManager.GetSoundEffect("sfx/fsound/981_glassrec_glass_05"));
            m_glass.Add(SoundManager.GetSoundEffect("sfx/fsound/979_glassrec_glass_03"));
            m_explosions.Add(SoundManager.GetSoundEffect("sfx/fsound/51464_boomrec_bomb"));
        }

        public static void Update(Renderer.TimeTracker gametime)
        {
            // Only positive timers are decremented, so a timer stops at its first value of zero or
            // less. For example, a cow timer of 100 with 16 ms frames goes 84, 68, … 4, -12, and
            // then stays at -12.
            if (m_cowTimer > 0)
            {
                m_cowTimer -= gametime.ElapsedMilli;
            }
            if (m_chickenTimer > 0)
            {
                m_chickenTimer -= gametime.ElapsedMilli;
            }            
            if (m_glassTimer > 0)
            {
                m_glassTimer -= gametime.ElapsedMilli;
            }
            if (m_explosionsTimer > 0)
            {
                m_explosionsTimer -= gametime.ElapsedMilli;
            }
        }

        public static void PlayCowSound()
        {
            if (m_cowTimer <= 0)
            {
                // A call within 100 ms of the last cow sound is ignored, not deferred. The clip
                // index comes from GetRandInt(0, m_cows.Count), so adding clips to the list in
                // Init widens the choice with no other change.
                SoundManager.AddSoundToPlay(m_cows[RandomGen.GetRandInt(0, m_cows.Count)], 2.0f, 0f, 0);
                m_cowTimer = 100;
            }
        }

        public static void PlayChickenSound()
        {
            // Even off cooldown, a chicken sound plays only on a random 0 from GetRandInt(0, 3),
            // one call in three.
            if (m_chickenTimer <= 0 && RandomGen.GetRandInt(0, 3) == 0)
            {
                SoundManager.AddSoundToPlay(m_chickens[RandomGen.GetRandInt(0, m_chickens.Count)], 2.0f, 0f, 0);
                m_chickenTimer = 100;
            }
        }

        public static void PlayGlassSound()
        {
            if (m_glassTimer <= 0)
            {
                SoundManager.AddSoundToPlay(m_glass[RandomGen.GetRandInt(0, m_glass.Count)], 2.0f, 0f, 0);
                // Glass uses a 500 ms cooldown, five times longer than cows and chickens, so
                // bursts of breakage produce fewer overlapping clips.
                m_glassTimer = 500;
            }
        }

        public static void PlayPhaseSound()
        {
        }

        public static void PlayExplodeSound()
        {
            if (m_explosionsTimer <= 0)
            {
                // The explosion plays 40 ms late; the other sounds play at once.
                SoundManager.AddSoundToPlay(m_explosions[RandomGen.GetRandInt(0, m_explosions.Count)], 1.0f, 0f, 40);
                m_explosionsTimer = 500;
            }
        }
    }
}
