using System;

namespace Dig.Common
{
    /// <summary>
    /// Carries the achievement that PlayerData.UnlockAchievement has just unlocked.
    /// </summary>
    public class AchievementUnlockedEventArgs : EventArgs
    {
        public AchievementDefinition Definition;
        public PlayerData.AchievementKey AchivementKey;
    }
}
