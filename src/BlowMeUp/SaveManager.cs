/*
 * Keeps the fixed table of level files and the per-level scores, and persists the scores to a file
 * named BlowMeUpSave in the application's isolated storage. InitLoad must run first: it builds the
 * level table and either reads the saved scores or starts an empty list, and every other member
 * reads the lists it sets. SetLevelScore records a score and then rewrites the whole file through
 * SaveData and SaveState. LoadState reads the same layout back: an Int32 format version, an Int32
 * count, then that many floats. A stored score of -1 marks a level with no result.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;

namespace BlowMeUp
{
    public static class SaveManager
    {
        /// <summary>
        /// Indexed by level number; entries can be -1 placeholders that SetLevelScore writes when
        /// it skips ahead.
        /// </summary>
        private static List<float> m_LevelScores;
        private static List<LevelData> m_levelNames;

        public static void InitLoad()
        {
            m_levelNames = new List<LevelData>(new LevelData[]{
                 new LevelData("level0.lev", 200, 320, 500, 1500 ),
                 new LevelData("level1.lev", 500, 600, 730, 1500),
                 new LevelData("level2.lev", 830, 1000, 1300, 1500 ),
                 new LevelData("level3.lev", 570, 700, 1000, 1500 ),
                 new LevelData("level4.lev", 500, 700, 1200, 1500 ),
                 new LevelData("levelPig1.lev", 1200, 1500, 1800, 1500 ),
                 new LevelData("levelPig2.lev", 950, 1300, 1600, 1500 ),
                 new LevelData("level6.lev",  300, 450, 700, 1500  ),
                 new LevelData("level7.lev", 600, 900, 1300, 1500 ),
                 new LevelData("levelPig9.lev", 700, 900, 1400, 1500 ),
                 new LevelData("level8.lev", 340, 470, 750, 1500 ),
                 new LevelData("level9.lev", 650, 1000, 1400, 1500 ),
                 new LevelData("levelPig7.lev", 1850, 2300, 3000, 1500 ),
                 new LevelData("levelPig5.lev", 750, 1150, 1400, 1500 ),
                 new LevelData("level10.lev", 650, 900, 1300, 1500 ),
                 new LevelData("level11.lev", 1500, 2100, 2700, 1500 ),
                 new LevelData("levelRand1.lev",  1050, 1300, 1700, 1500  ),
                 new LevelData("levelPig3.lev",  1200, 1600, 2200, 1500 ),
                 new LevelData("levelPig10.lev", 1000, 1200, 1680, 1500 ),
                 new LevelData("levelPig4.lev", 710, 1000, 1400, 1500 ),
                 new LevelData("levelEE1.lev", 1200, 1450, 1700, 1500 ),
                 new LevelData("levelEE3.lev", 1200, 1500, 1900, 1500 ),
                 new LevelData("levelEEP2.lev", 2000, 2300, 2500, 1500 ),
                 new LevelData("levelEE7b.lev", 1550, 1800, 2000, 1500 ),
                 new LevelData("levelEE10.lev", 1600, 1900, 2100, 1500 ),
                 new LevelData("levelEE9.lev", 1700, 2000, 2400, 1500 ),
                 new LevelData("levelEEP6.lev", 1600, 1900, 2300, 1500 ),
                 new LevelData("levelEE5.lev", 1600, 2100, 2400, 1500 ),
                 new LevelData("levelEE8.lev", 970, 1200, 1400, 1500 ),
                 new LevelData("levelEndDolls.lev", 1500, 1900, 2700, 1500 ),
            } );


            // Without a save file the score list starts empty, so only level 0 counts as unlocked
            // and every GetLevelScore call returns -1.
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            BinaryReader br = null;
            if (storage.FileExists("BlowMeUpSave"))
            {
                br = new BinaryReader(storage.OpenFile("BlowMeUpSave", FileMode.Open, FileAccess.Read));
                LoadState(br);
                br.Close();
            }
            else
            {
                m_LevelScores = new List<float>();
            }
        }

        public static List<LevelData> LevelData { get { return m_levelNames; } }

        public static bool IsLevelUnlocked( int i)
        {
            // Level i unlocks once level i-1 has a stored score above zero; the Count check guards
            // the index. Example: scores [350, -1] unlock levels 0 and 1 only.
            return (i == 0 || ( m_LevelScores.Count >= i && m_LevelScores[i - 1] > 0));
        }

        public static float GetLevelScore(int i)
        {
            
            // Levels past the end of the list have never been scored and report -1, the same value
            // used for placeholders.
            if ( i >= m_LevelScores.Count )
            {
                return -1;
            }
            return m_LevelScores[i];
        }
        public static void SetLevelScore( int i, float score )
        {
            if( i >= m_LevelScores.Count )
            {
                // Pads the gap with -1 so the new score lands at index i. Example: with [350],
                // SetLevelScore(3, 900) gives [350, -1, -1, 900].
                for( int j = m_LevelScores.Count; j < i; j++ )
                {

                    m_LevelScores.Add(-1);
                }
                m_LevelScores.Add( score );
            }
            else
            {
                // An existing entry is replaced only by a lower value, so a lower score counts as
                // better; setting 400 over 350 keeps 350.
                if( score < m_LevelScores[i] )
                {
                    m_LevelScores[i] = score;
                }
            }
            // Every call rewrites the file, even when the stored value did not change.
            SaveData();
        }

        public static void SaveData()
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            // OpenOrCreate writes from the start of any existing file; the count written by
            // SaveState tells LoadState how many floats to read.
            BinaryWriter bw = new BinaryWriter( storage.OpenFile("BlowMeUpSave", FileMode.OpenOrCreate, FileAccess.Write));
            SaveState( bw );
            bw.Close();
        }

        private static void LoadState(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            m_LevelScores = new List<float>();
            // A version of zero or less yields an empty list without reading further.
            if (version > 0)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    m_LevelScores.Add( reader.ReadSingle() );
                }
            }
        }

        private static void SaveState(BinaryWriter writer)
        {
            // Format version; LoadState reads scores only when this is above zero.
            writer.Write(1);
            
            writer.Write(m_LevelScores.Count);
            for (int i = 0; i < m_LevelScores.Count; i++)
            {
                writer.Write(m_LevelScores[i]);
            }
        }
    }
}
