using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;
using Tower = Dig.Common.Utils.TowerType;

namespace Dig.Tests
{
    /// <summary>The game state.</summary>
    public class GameStateTests
    {
        [Fact]
        public void ALevelStartsWithTheSavedBonusesAndPaysForWhatIsBuilt()
        {
            Fresh.App();
            // Save edits go through Fresh.Saved so they are in place before the level is created.
            Fresh.Saved(() =>
            {
                PlayerSave save = Utils.playerSave;
                // The chained assignment sets all five save flags to true.
                save.GoldBonus1 = save.GoldBonus2 = save.TreasureMapGold = save.Unlocked_Crystal = save.CrystalBonus1 = true;
                save.LevelData[5].MapFound = true;
            });
            GameState state = GameObjects.Play(new LevelDefinition(5));
            // With these bonuses and the map found, level 5 opens at 450 gold, 200 crystals and 10
            // towers.
            Assert.Equal((450d, 200, 10), (state.Gold, state.Crystal, state.TowersRemaining));
            // Relic mode is on here because the map for level 5 was found. The next test shows
            // that an already owned relic keeps it off.
            Assert.True(state.RelicMode);

            // Starting from 450 gold, the 100 spent here leaves 350.
            Assert.True(state.BuyTower(Tower.IceBolt, 100));
            // A price one above the remaining gold is refused and nothing is taken, so the exact
            // 350 on the next line still succeeds and leaves 0.
            Assert.False(state.BuyTower(Tower.Fire, 351));
            Assert.True(state.BuyTower(Tower.Fire, 350));
            Assert.Equal(0, state.Gold);
            // Selling at the level-1 sale value brings gold from 0 to 200 and the tower count down
            // to 1.
            state.SellTower(Tower.FrostBolt, Utils.GetTowerSaleValue(Tower.FrostBolt, 1));
            Assert.Equal((200d, 1), (state.Gold, state.GeTowerCount()));

            // Supports and traps are paid for in crystals: 200 - 50 - 150 = 0. With no crystals
            // left, the 1-crystal trap is refused.
            Assert.True(state.BuySupport(Utils.SupportType.Range, 50));
            Assert.True(state.BuyTrap(150));
            Assert.False(state.BuyTrap(1));
            Assert.Equal((0, 1), (state.Crystal, state.trapsBuilt));
            // The support refund goes back to crystals (0 to 50) and leaves gold at 200.
            state.SellSupportTower(Utils.SupportType.Range, Utils.GetTowerSupportSaleValue(Utils.SupportType.Range));
            Assert.Equal((50, 0, 200d), (state.Crystal, state.GetSupportCount(), state.Gold));
        }

        [Fact]
        public void StartingValuesFollowTheMapCrystalsCastleAndSurvivalAndStayUnderTheirCaps()
        {
            Fresh.App();
            Utils.playerSave.TreasureMapGold = Utils.playerSave.CrystalBonus1 = true;
            Utils.playerSave.LevelData[3].Relic = Utils.playerSave.LevelData[3].MapFound = true;
            GameState state = GameObjects.Play(new LevelDefinition(2));
            // Level 2 has no map found, so it starts at 200 gold and 100 crystals without relic
            // mode.
            Assert.Equal((200d, 100, false), (state.Gold, state.Crystal, state.RelicMode));
            Assert.False(GameObjects.Play(new LevelDefinition(3)).RelicMode);

            Utils.SetHasCastle3(true);
            Utils.SetSelectedCastle(3);
            // Level -1 is survival. With castle 3 selected it allows 7 towers and activates the
            // second gate.
            state = GameObjects.Play(new LevelDefinition(-1));
            Assert.Equal((true, 200d, 7, true), (state.SurvivalMode, state.Gold, state.TowersRemainingMax, state.Gate2Active));
            Utils.SetHasCastle1(true);
            Utils.SetSelectedCastle(1);
            state = GameObjects.Play(new LevelDefinition(1));
            // Castle 1 on a normal level gives 8 towers and keeps the second gate off.
            Assert.Equal((8, false), (state.TowersRemaining, state.Gate2Active));

            List<object> senders = new List<object>();
            state.PowerOrbsUpdated += (sender, e) => senders.Add(sender);
            // Adding 9830 runs past the cap, and the value reads back as 9999. Crystals set to
            // 12000 are capped at 9999 the same way.
            state.Gold += 9830;
            state.Crystal = 12000;
            state.PowerCrystals = 120;
            // Power crystals cap at 99. The event still fires once per assignment, first reporting
            // 120 (the value before the cap) and then 99.
            state.PowerCrystals = 99;
            Assert.Equal((9999d, 9999, 99), (state.Gold, state.Crystal, state.PowerCrystals));
            Assert.Equal(new object[] { 120, 99 }, senders);
            // With gold at 9999, spending 10000 fails and spending exactly 9999 succeeds.
            Assert.False(state.SpendGold(10000));
            Assert.True(state.SpendGold(9999));
        }

        [Fact]
        public void TowerCountsFollowTheElementAndStackingNeedsItsUpgrade()
        {
            Fresh.App();
            Utils.playerSave.TowerUpgrades[(int)Tower.IceBolt].Stacking = true;
            GameState state = GameObjects.Play(new LevelDefinition(1));
            state.Gold = 5000;
            Assert.True(state.BuyTower(Tower.Splash, 200));
            // Splash is paid for (5000 - 200 = 4800) but does not add to the tower count.
            Assert.Equal((4800d, 0), (state.Gold, state.GeTowerCount()));
            // The eight purchases are not checked. At 100 each they all fit in the remaining gold.
            foreach (Tower type in new[] { Tower.IceBolt, Tower.IceBolt, Tower.IceBolt, Tower.IceBolt, Tower.IceBolt, Tower.Earth, Tower.Lightning, Tower.Fire })
                state.BuyTower(type, 100);
            state.SellTower(Tower.Concussion, 0);
            state.SellTower(Tower.Charging, 0);
            // Eight counted purchases minus the two sales on the lines above leave 6 towers. Each
            // sale passes a value of 0, so gold is not topped up.
            Assert.Equal(6, state.GeTowerCount());
            // With five IceBolts built and IceBolt's Stacking upgrade set, LongBolt reports a 0.1
            // bonus, compared to 6 decimal places.
            Assert.Equal(0.1, state.GetStackingBonusPercentage(Tower.LongBolt), 6);
            Assert.Equal(0, state.GetStackingBonusPercentage(Tower.Fire));
        }

        [Fact]
        public void SplashDamageFallsOffAroundTheTargetTenKillsInOneBlastCountAndAFreezeHoldsAll()
        {
            Fresh.App();
            GameState state = GameObjects.Play(new LevelDefinition(1));
            EnemyScript target = GameObjects.Enemy(100, 0f);
            EnemyScript near = GameObjects.Enemy(200, 50f);
            EnemyScript nearer = GameObjects.Enemy(200, 0f, 30f);
            EnemyScript far = GameObjects.Enemy(200, 101f);
            ProjectileData blast = new ProjectileData(100);

            // Blast of radius 100 with a 2-second stun, aimed at target. The target takes the full
            // 100 and is deactivated. The other two hit enemies take 50 each (200 to 150), while
            // the one set at 101 keeps 200 and gets no stun.
            state.DealSplashDamage(Vector2.zero, 100f, blast, 2f, true, target);
            Assert.False(target.IsActive());
            Assert.Equal((150d, 150d, 200d), (near.HitPoints, nearer.HitPoints, far.HitPoints));
            Assert.Equal((2f, 0f), (near.StunnedTimer, far.StunnedTimer));
            // The projectile data is not used up by the blast: its damage stays 100 and its
            // explosion force reads 100.
            Assert.Equal((100f, 100d), (blast.ExplosionForce.Force, blast.Damage));

            // The Earth Special1 upgrade is switched on mid-level. The next blast, with no target,
            // takes 65 from each enemy (150 to 85).
            Utils.playerSave.TowerUpgrades[(int)Tower.Earth].Special1 = true;
            state.DealSplashDamage(Vector2.zero, 100f, blast, 0f, true, null);
            Assert.Equal((85d, 85d), (near.HitPoints, nearer.HitPoints));
            // With the flag false, the same blast takes the full 100 from near, from 85 to -15.
            // Hit points are allowed to go below zero.
            state.DealSplashDamage(Vector2.zero, 100f, blast, 0f, false, null);
            Assert.Equal(-15, near.HitPoints);
            // Clearing ActiveEnemies keeps the earlier enemies out of the kill-count blasts below.
            state.ActiveEnemies.Clear();

            for (int i = 0; i < 9; i++)
                GameObjects.Enemy(10, i);
            state.DealSplashDamage(Vector2.zero, 50f, new ProjectileData(10), 0f, false, null);
            Assert.False(Utils.playerData.AchievementUnlocks.ContainsKey("SplashDamageKills_10"));
            for (int i = 0; i < 10; i++)
                GameObjects.Enemy(10, i);
            state.DealSplashDamage(Vector2.zero, 50f, new ProjectileData(10), 0f, false, null);
            Assert.True(Utils.playerData.AchievementUnlocks["SplashDamageKills_10"]);

            EnemyScript frozen = GameObjects.Enemy(50, 0f);
            frozen.FrozenTimer = 3f;
            EnemyScript free = GameObjects.Enemy(50, 500f);
            // Both enemies end at a 15-second freeze. The one already frozen for 3 seconds is set
            // to 15, not extended to 18, and the freeze deals no damage (50 stays 50).
            state.FreezeAllEnemies();
            Assert.Equal((15f, 15f, 50d), (frozen.FrozenTimer, free.FrozenTimer, free.HitPoints));
            Assert.Equal(0f, state.ActiveEnemies[0].FrozenTimer);
        }

        [Fact]
        public void TheBossComesFromTheSideOfTheLastPathTile()
        {
            Fresh.App();
            GameState state = GameObjects.Play(new LevelDefinition(1));
            GroundTileScript first = null, last = null;
            // The tiles are built inside Host.Build and then added to the path in order first,
            // last. CreateBossPath works from the last tile.
            Host.Build(() =>
            {
                first = GameObjects.Tile(2, Vector3.zero);
                last = GameObjects.Tile(0, Vector3.zero);
            });
            state.Path.AddRange(new[] { first, last });
            Vector3 origin = new Vector3(10f, 20f, 0f);

            // With the last tile's X at 0, the boss path has 7 points. It starts at (-190, 280, 0)
            // and ends at the origin passed in.
            state.CreateBossPath(origin);
            Assert.Equal(7, state.BossPath.Count);
            Assert.Equal((new Vector3(-190f, 280f, 0f), origin), (state.BossPath[0], state.BossPath[6]));
            last.X = 2;
            // At X = 2 the path shrinks to 4 points, the third at (10, 120, 0). At X = 5 no path
            // is produced at all.
            state.CreateBossPath(origin);
            Assert.Equal((4, new Vector3(10f, 120f, 0f)), (state.BossPath.Count, state.BossPath[2]));
            last.X = 5;
            state.CreateBossPath(origin);
            Assert.Empty(state.BossPath);

            Assert.Same(first, state.GetPreviousTileInPath(last));
            // The first tile in the path has no predecessor, so null comes back.
            Assert.Null(state.GetPreviousTileInPath(first));
        }

        [Fact]
        public void AWaveTakesTheSpawnsOfItsGroundLevelWithRelicBonusesOnce()
        {
            Fresh.App();
            // Marking the map found for level 4 is the only save change in this test.
            Utils.playerSave.LevelData[4].MapFound = true;
            LevelDefinition level = new LevelDefinition(4);
            EnemySpawnData ice = GameObjects.Spawn(level, Utils.EnemyType.IceElemental, 0, 5, 1f);
            EnemySpawnData weak = GameObjects.Spawn(level, Utils.EnemyType.Weak, 0, 3);
            GameObjects.Spawn(level, Utils.EnemyType.Fast, 0, 0);
            EnemySpawnData later = GameObjects.Spawn(level, Utils.EnemyType.Ogre, 1, 2);
            GameState state = GameObjects.Play(level);
            // The skull bonuses add 2 enemies and 30 HP to each spawn taken into the current wave.
            state.skullEnemyCountBonus = 2;
            state.skullEnemyHPBonus = 30;
            Assert.Equal((true, false), (state.levelHasIceElementals, state.levelHasFireElementals));

            // Only ground-level-0 spawns with a nonzero count are taken, in the order weak then
            // ice. The 0-count Fast spawn and the level-1 Ogre are left out.
            Assert.True(state.SetNextEnemyData(4f));
            Assert.Equal(new[] { weak, ice }, state.CurrentEnemySpawnData);
            // The 4-second argument is added to the start delay (1 + 4 = 5). The count bonus
            // raises ice from 5 to 7. The level-1 Ogre keeps its 2.
            Assert.Equal((5f, 7, 30, 2), (ice.StartDelay, ice.EnemyCount, weak.HPBonus, later.EnemyCount));
            state.CurrentEnemySpawnData.Clear();
            // Calling again after clearing does not add the count bonus a second time: ice stays
            // at 7.
            state.SetNextEnemyData(0f);
            Assert.Equal(7, ice.EnemyCount);
            state.CurrentEnemySpawnData.Clear();
            state.EnemySpawnGroundLevel = 2;
            // Ground level 2 has no spawns, so no wave is set and false comes back.
            Assert.False(state.SetNextEnemyData(0f));
        }

        [Fact]
        public void SecondsPlayedCountRunningTimeButNotPausesOrAClockTurnedBack()
        {
            Fresh.App();
            GameState state = GameObjects.Play(new LevelDefinition(1));
            state.SecondsPlayedTime = DateTime.Now.AddSeconds(-1.6);
            // 1.6 seconds of running time is logged as 2 whole seconds.
            state.LogSecondsPlayed(true);
            Assert.Equal(2, state.SecondsPlayed);
            state.SecondsPlayedTime = DateTime.Now.AddSeconds(-100);
            // Logging with false discards the 100 seconds since the timestamp, so the total stays
            // 2.
            state.LogSecondsPlayed(false);
            Assert.Equal(2, state.GetTotalGameTime());
            // A timestamp in the future adds nothing, leaving 2. A timestamp 30 seconds back gives
            // 2 + 30 = 32.
            state.SecondsPlayedTime = DateTime.Now.AddHours(1);
            Assert.Equal(2, state.GetTotalGameTime());
            state.SecondsPlayedTime = DateTime.Now.AddSeconds(-30);
            Assert.Equal(32, state.GetTotalGameTime());
        }
    }
}
