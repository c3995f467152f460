namespace Dig.Common
{
    /// <summary>
    /// This class defines an achievement.
    /// </summary>
    public class AchievementDefinition
    {
        public string Key;
        public string AchievementID;

        /// <summary>
        /// AchievementID always holds the Android id; the iOS id is not kept.
        /// </summary>
        public AchievementDefinition(string key, string iosId, string androidId)
        {
            Key = key;
            AchievementID = androidId;
        }
    }
}
