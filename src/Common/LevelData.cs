namespace Dig.Common
{
    /// <summary>
    /// The saved progress of one level: whether it is unlocked, its stars, its map and its relic.
    /// </summary>
    public class LevelData
    {
        public int LevelNumber;
        public bool Unlocked;
        public int Stars;
        public bool MapFound;
        public bool Relic;

        public LevelData()
        {
        }

        public LevelData(LevelData other)
        {
            LevelNumber = other.LevelNumber;
            Unlocked = other.Unlocked;
            Stars = other.Stars;
            MapFound = other.MapFound;
            Relic = other.Relic;
        }
    }
}
