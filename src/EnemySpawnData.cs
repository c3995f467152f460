using Dig.Common;

namespace Dig
{
    /// <summary>
    /// One group of enemies a level sends when the digging reaches its ground level. In relic mode
    /// the skull bonuses are applied to it once.
    /// </summary>
    public class EnemySpawnData
    {
        public Utils.EnemyType EnemyType;
        public int GroundLevel;
        public int EnemyCount;
        public float StartDelay;
        public int SpeedBonus;
        public int HPBonus;
        public int GoldBonus;

        private bool relicBonusesApplied;

        public void SetRelicEnemyBonuses()
        {
            if (Utils.gameState.RelicMode && !relicBonusesApplied)
            {
                EnemyCount += Utils.gameState.skullEnemyCountBonus;
                SpeedBonus = Utils.gameState.skullEnemySpeedBonus;
                HPBonus = Utils.gameState.skullEnemyHPBonus;
                GoldBonus = Utils.gameState.skullEnemyGoldBonus;
                relicBonusesApplied = true;
            }
        }

        public void AddStartDelay(float delay)
        {
            StartDelay += delay;
        }
    }
}
