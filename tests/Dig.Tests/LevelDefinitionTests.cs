/*
 * Tests for LevelDefinition. One test lays out rows of tile codes and spawns on level 7 and checks
 * the derived length, row kinds, tile kinds, relic count and wave count. The other checks how
 * per-level lock strings combine with the player's saved unlock flags.
 */
using System.Linq;
using Xunit;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The level layout.</summary>
    public class LevelDefinitionTests
    {
        [Fact]
        public void ALevelLaidOutInRowsKnowsItsLengthTilesRelicsAndWaves()
        {
            Fresh.App();
            LevelDefinition level = new LevelDefinition(7);
            for (int row = 0; row < 12; row++)
                level.Rows[row] = new[] { "D", "D", "D", "D", "D" };
            level.Rows[3] = new[] { "D", "X", "T", "RR", "L" };
            level.Rows[8] = new[] { "D", "R", "D", "DR", "D" };
            // The all-"B" row 12 follows the twelve "D" rows, and the length comes out as 13. Row
            // 20, past that row, does not lengthen it.
            level.Rows[12] = new[] { "B", "B", "B", "B", "B" };
            level.Rows[20] = new[] { "B", "R", "", "", "" };
            // Spawns are placed at values 3, 3 and 7. The two distinct values give a wave count of
            // 2.
            GameObjects.Spawn(level, Utils.EnemyType.Weak, 3, 4);
            GameObjects.Spawn(level, Utils.EnemyType.Fast, 3, 2);
            GameObjects.Spawn(level, Utils.EnemyType.Ogre, 7, 1);

            Assert.Equal(13, level.LevelLength);
            // Of -1, 0, 12, 13 and 30, only row 0 counts as a ground row. Row 12 is the boss row
            // instead.
            Assert.Equal(new[] { false, true, false, false, false }, new[] { -1, 0, 12, 13, 30 }.Select(level.IsGroundRow));
            Assert.Equal(new[] { false, true, false }, new[] { 11, 12, 30 }.Select(level.IsBossRow));
            // In row 3 the "D" at column 0 is not stone or lava, while "X", "T", "RR" and "L" all
            // are. Row 30, beyond the layout, is not.
            Assert.Equal(new[] { false, true, true, true, true }, new[] { 0, 1, 2, 3, 4 }.Select(x => level.IsStoneOrLavaTile(x, 3)));
            Assert.False(level.IsStoneOrLavaTile(0, 30));
            Assert.Equal(4, level.GetRelicCount());
            Assert.Equal(2, level.GetWaveCount());
            // An unedited level 8 reports a length of 30.
            Assert.Equal(30, new LevelDefinition(8).LevelLength);
        }

        [Fact]
        public void OnlyAnExactNLocksAndLaterTowersDependOnThePlayersUnlocks()
        {
            Fresh.App();
            LevelDefinition level = new LevelDefinition(7);
            // Before SetLocks, IceBolt, the Damage support and the Freeze mine all report unlocked
            // on a fresh save.
            Assert.False(level.IsTowerLocked(Utils.TowerType.IceBolt));
            Assert.False(level.IsSupportLocked(Utils.SupportType.Damage));
            Assert.False(level.IsMineLocked(Utils.MineType.Freeze));

            // Lock strings for towers, supports and mines.
            level.SetLocks("y,n,y,n,y", "n,Y", "Y,N,NO,y");
            Assert.False(level.IsTowerLocked(Utils.TowerType.IceBolt));
            Assert.True(level.IsTowerLocked(Utils.TowerType.Fire));
            Assert.True(level.IsTowerLocked(Utils.TowerType.Lightning));
            Assert.True(level.IsTowerLocked(Utils.TowerType.Earth));
            Assert.True(level.IsTowerLocked(Utils.TowerType.FrostBolt));
            Assert.True(level.IsSupportLocked(Utils.SupportType.Range));
            Assert.False(level.IsSupportLocked(Utils.SupportType.XP));
            Assert.True(level.IsMineLocked(Utils.MineType.Damage));

            PlayerSave save = Utils.playerSave;
            save.Unlocked_Lightning = save.Unlocked_Earth = save.Unlocked_Frostbolt = true;
            save.Unlocked_DamageSupport = save.Unlocked_RangeSupport = true;
            save.Unlocked_DamageMine = save.Unlocked_FreezeMine = save.Unlocked_AcidMine = true;
            // Setting the save's unlock flags opens Lightning, Earth, FrostBolt, Range support,
            // the Damage mine and the Acid mine. Rapid and Sticky have no flag set and stay
            // locked.
            Assert.False(level.IsTowerLocked(Utils.TowerType.Lightning));
            Assert.False(level.IsTowerLocked(Utils.TowerType.Earth));
            Assert.False(level.IsTowerLocked(Utils.TowerType.FrostBolt));
            Assert.True(level.IsTowerLocked(Utils.TowerType.Rapid));
            // The Damage support and the Freeze mine stay locked even though the save unlocks
            // them, so the level's lock strings still hold them.
            Assert.True(level.IsSupportLocked(Utils.SupportType.Damage));
            Assert.False(level.IsSupportLocked(Utils.SupportType.Range));
            Assert.False(level.IsMineLocked(Utils.MineType.Damage));
            Assert.True(level.IsMineLocked(Utils.MineType.Freeze));
            Assert.False(level.IsMineLocked(Utils.MineType.Acid));
            Assert.True(level.IsMineLocked(Utils.MineType.Sticky));
        }
    }
}
