/*
 * The enum values count from zero in declaration order: Dare is 0 and Hipster is 29.
 */
namespace BlowMeUp
{
    /// <summary>
    /// Each level's index in SaveManager's level list.
    /// </summary>
    public enum LevelNames
    {
        Dare,
        Diligence,
        Diplomacy,
        Strange,
        Potion,
        Habit,
        Joke,
        Two,
        Divergence,
        Eminence,
        Journey,
        Morpheus,
        Titan,
        Randhagfish,
        Destined,
        Reason,
        Indifferent,
        Z2,
        ZZT,
        NOZONE,
        EXT2,
        Small,
        ZZZZZ,
        Eularity,
        Predicament,
        Dragon,
        Reign,
        Persuasion,
        Entrance,
        /// <summary>
        /// A level inserted mid-list shifts every later index.
        /// </summary>
        Hipster
    }
}
