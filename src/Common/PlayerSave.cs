/*
 * Holds the player's progress as public fields for XML saving, with levels at LevelData[number]
 * and upgrades at TowerUpgrades[(int)Utils.TowerType]. Star and relic totals are summed from the
 * levels, and the Available values subtract the spent counters from them. Each element getter
 * reads one field from the TowerUpgrade of that element's tower type.
 */
namespace Dig.Common
{
    /// <summary>
    /// The player's progress: levels, unlocks, upgrades, bonuses and tips seen. Saved as XML by
    /// Utils.Save and read back by Utils.Load.
    /// </summary>
    public class PlayerSave
    {
        /// <summary>
        /// Has 73 slots so that the index equals the level number for levels 1 to 72. Slot 0 stays
        /// null, which is why every loop over this array skips nulls.
        /// </summary>
        public LevelData[] LevelData = new LevelData[73];
        /// <summary>
        /// Has 13 slots, indexed by casting Utils.TowerType, so any tower type value of 13 or more
        /// throws IndexOutOfRangeException in the getters.
        /// </summary>
        public TowerUpgrade[] TowerUpgrades = new TowerUpgrade[13];
        public int StarsSpent;
        public int RelicsSpent;
        /// <summary>
        /// XmlSerializer runs the constructor first, so a save that lacks these fields keeps the
        /// defaults of 1.2 and 1.5.
        /// </summary>
        public float PowerOrbDamageBonus = 1.2f;
        public float PowerOrbSpeedBonus = 1.5f;
        public bool CompletedUpgradeScreenTutorial;
        public bool CrystalBonus1;
        public bool GoldBonus1;
        public bool GoldBonus2;
        public bool TreasureMapGold;
        public int JewellerAdWaitTime;
        public int JewellerAdWaitTimeCounter;
        public bool SeenBuildIceCastle;
        public bool SeenBuildWelcome;
        public bool SeenDiamond;
        public bool SeenStar1Tip;
        public bool SeenStar2Tip;
        public bool SeenStar3Tip;
        public int SurvivalAttempts;
        public bool Unlocked_AcidMine;
        public bool Unlocked_Branching;
        public bool Unlocked_Charging;
        public bool Unlocked_Concussion;
        public bool Unlocked_Crystal;
        public bool Unlocked_DamageMine;
        public bool Unlocked_DamageSupport;
        public bool Unlocked_Earth;
        public bool Unlocked_FireBomb;
        public bool Unlocked_FreezeMine;
        public bool Unlocked_Frostbolt;
        public bool Unlocked_GoldSupport;
        public bool Unlocked_Lightning;
        public bool Unlocked_LongBolt;
        public bool Unlocked_RangeSupport;
        public bool Unlocked_Rapid;
        public bool Unlocked_Splash;
        public bool Unlocked_StickyMine;
        public bool Unlocked_Survival;
        public bool Unlocked_TowerUpgrades;
        public bool Unlocked_XPSupport;

        /// <summary>
        /// Levels 1 to 72 sit at their own index (0 is unused); only level 1 starts unlocked.
        /// </summary>
        public PlayerSave()
        {
            // Starts at 1 and leaves slot 0 empty.
            for (int i = 1; i < LevelData.Length; i++)
            {
                LevelData[i] = new LevelData();
                LevelData[i].LevelNumber = i;
                // Only level 1 begins unlocked; every later level starts locked with zero stars.
                LevelData[i].Unlocked = i == 1;
            }

            for (int i = 0; i < TowerUpgrades.Length; i++)
            {
                // A new TowerUpgrade has zero modifiers and false flags, so the getters below
                // return 0 until an upgrade sets them.
                TowerUpgrades[i] = new TowerUpgrade();
            }
        }

        public int TotalStars
        {
            get
            {
                int stars = 0;
                foreach (LevelData level in LevelData)
                {
                    // The null check skips slot 0 and any slot a load left empty.
                    if (level != null)
                        stars += level.Stars;
                }
                return stars;
            }
        }

        public int TotalRelics
        {
            get
            {
                int relics = 0;
                foreach (LevelData level in LevelData)
                {
                    if (level != null && level.Relic)
                        relics++;
                }
                return relics;
            }
        }

        public int AvailableStars
        {
            // Has no clamp. For example, 3 stars on level 1 plus 2 on level 2 give TotalStars 5,
            // and with StarsSpent 4 the result is 1; spending more than the total gives a negative
            // value.
            get { return TotalStars - StarsSpent; }
        }

        public int AvailableRelics
        {
            get { return TotalRelics - RelicsSpent; }
        }

        public int GetHighestLevelCompleted()
        {
            // Scans down from level 72 and stops before slot 0, returning the first level with any
            // stars. With stars on levels 1, 2 and 5 it returns 5, even though 3 and 4 have none;
            // with no stars anywhere it returns 0.
            for (int i = LevelData.Length - 1; i > 0; i--)
            {
                if (LevelData[i] != null && LevelData[i].Stars > 0)
                    return LevelData[i].LevelNumber;
            }
            return 0;
        }

        public double GetIceDamageModifier()
        {
            // Each element's damage, range, cost and stacking values are read from that element's
            // basic tower entry: IceBolt, Fire, Lightning or Earth.
            return TowerUpgrades[(int)Utils.TowerType.IceBolt].DamageModifier;
        }

        public double GetFireDamageModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Fire].DamageModifier;
        }

        public double GetLightningDamageModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Lightning].DamageModifier;
        }

        public double GetEarthDamageModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Earth].DamageModifier;
        }

        public float GetIceRangeModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.IceBolt].RangeModifier;
        }

        public float GetFireRangeModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Fire].RangeModifier;
        }

        public float GetLightningRangeModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Lightning].RangeModifier;
        }

        public float GetEarthRangeModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Earth].RangeModifier;
        }

        public double GetIceCostModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.IceBolt].CostModifier;
        }

        public double GetFireCostModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Fire].CostModifier;
        }

        public double GetLightningCostModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Lightning].CostModifier;
        }

        public double GetEarthCostModifier()
        {
            return TowerUpgrades[(int)Utils.TowerType.Earth].CostModifier;
        }

        public float GetPowerOrbDamageBonus()
        {
            return PowerOrbDamageBonus;
        }

        public float GetPowerOrbSpeedBonus()
        {
            return PowerOrbSpeedBonus;
        }

        /// <summary>
        /// Unlike the per-element getters, this one works for any tower type, within the 13 slots.
        /// </summary>
        public bool HasAdvancedUpgrade(Utils.TowerType type)
        {
            return TowerUpgrades[(int)type].Advanced;
        }

        public bool HasIceStackingUpgrade()
        {
            return TowerUpgrades[(int)Utils.TowerType.IceBolt].Stacking;
        }

        public bool HasFireStackingUpgrade()
        {
            return TowerUpgrades[(int)Utils.TowerType.Fire].Stacking;
        }

        public bool HasLightningStackingUpgrade()
        {
            return TowerUpgrades[(int)Utils.TowerType.Lightning].Stacking;
        }

        public bool HasEarthStackingUpgrade()
        {
            return TowerUpgrades[(int)Utils.TowerType.Earth].Stacking;
        }
    }
}
