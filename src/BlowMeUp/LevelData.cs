/*
 * Holds one level's name, starting fuel and three score thresholds; the constructor takes the
 * thresholds in gold, silver, bronze order, unlike the fields.
 */
namespace BlowMeUp
{
    public class LevelData
    {
        public string LevelName;
        public int BronzeScore;
        public int SilverScore;
        public int GoldScore;
        public int StartFuel;

        public LevelData(string level, int gold, int silver, int bronze, int fuel)
        {
            LevelName = level;
            BronzeScore = bronze;
            SilverScore = silver;
            GoldScore = gold;
            StartFuel = fuel;
        }
    }
}
