/*
 * Checks the tower card and the Utils stat formulas for towers. Card() builds a TowerCardScript
 * with its title, description and stats children under a StandIn host, then runs one frame before
 * the card is used. The card tests call ShowTower, ShowMine, ShowTowerSupport and the sell views
 * on one card and read back label text, colours and the current type fields. The stat tests set
 * fields in the saved TowerUpgrades and compare damage, range, cooldown, cost, sale value and XP
 * results against fixed numbers.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;
using static Dig.Example.SceneKit;
using static Dig.Tests.GameObjects;
using Tower = Dig.Common.Utils.TowerType;

namespace Dig.Tests
{
    /// <summary>Tower stats and the tower card.</summary>
    public class TowerTests
    {
        /// <summary>
        /// Colour the tests expect on a stat label when no orb or bonus tints it.
        /// </summary>
        private static readonly Color Normal = new Color(0.95f, 0.95f, 0.95f);

        private static TowerCardScript Card()
        {
            // Assigned inside the Host.Build callback and returned once the build and one frame
            // have run.
            TowerCardScript card = null;
            Host.Build(() =>
            {
                GameObject node = Node("TowerCard");
                card = Add<TowerCardScript>(node);
                card.TitleLabel = Label("CardTitle", node);
                card.DescriptionLabel = Label("CardDescription", node);
                card.TowerStats = Node("TowerStats", node);
                // DamageLabel is built with Text and used as a TextMeshPro directly. The other
                // labels come from Label and are read through Shown or GetComponent<TextMeshPro>.
                card.DamageLabel = Text("DamageLabel", card.TowerStats);
                card.FireRateLabel = Label("FireRateLabel", card.TowerStats);
            });
            // Runs one frame so the card has been through an update before a test calls it.
            Host.RunFrame();
            return card;
        }

        [Fact]
        public void TheCardShowsABuiltTowersStatsWithTheSavedUpgrades()
        {
            Fresh.App();
            // The saved IceBolt damage modifier of 0.25 is set before the level starts, and the
            // card's 14-16 reflects it.
            Fresh.Saved(() => Utils.playerSave.TowerUpgrades[(int)Tower.IceBolt].DamageModifier = 0.25);
            GameObjects.Play(new LevelDefinition(1));
            TowerCardScript card = Card();
            TowerScript tower = null;
            Host.Build(() => tower = Add<TowerScript>(Node("Tower")));
            tower.Type = Tower.IceBolt;
            tower.Level = 2;

            // This overload takes type and level from the tower itself, shows the stats block, and
            // colours the title with IceBolt's colour.
            card.ShowTower(tower);
            Assert.True(card.TowerStats.activeSelf);
            Assert.Equal("ICE BOLT - 2", Shown(card.TitleLabel));
            Assert.Equal("Fires bolts of ice that chill enemies.", Shown(card.DescriptionLabel));
            Assert.Equal("14-16", card.DamageLabel.text);
            Assert.Equal("Slow", Shown(card.FireRateLabel));
            Assert.Equal(new Color(0.51f, 0.73f, 0.88f), card.TitleLabel.GetComponent<TextMeshPro>().color);

            // GetTowerSaleValue(IceBolt, 2) supplies the 75 gold shown. The sell view hides the
            // stats and resets CurrentTowerTypeLevel to -1.
            card.ShowSellTower(Utils.GetTowerSaleValue(tower.Type, tower.Level));
            Assert.Equal((false, -1), (card.TowerStats.activeSelf, card.CurrentTowerTypeLevel));
            Assert.Equal("Sell Tower", Shown(card.TitleLabel));
            Assert.Equal("Sell this tower for 75 gold.", Shown(card.DescriptionLabel));
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void PowerOrbAndBonusesRaiseDamageAndFireRateAndColourTheLabels()
        {
            Fresh.App();
            TowerCardScript card = Card();
            Color orb = new Color(0.94f, 0.41f, 0f);
            // Fire 3 hits 8-10, times 1.2 for the orb, then 1.5 for the bonuses; 0.5 s / 1.5 = 0.33 s.
            card.ShowTower(Tower.Fire, 3, 0.25, 0.25, true);
            Assert.Equal(("14-18", "Very Fast"), (card.DamageLabel.text, Shown(card.FireRateLabel)));
            Assert.Equal((orb, orb), (card.DamageLabel.color, card.FireRateLabel.GetComponent<TextMeshPro>().color));
            // With the orb on, the fire-rate words step with tower and level: IceBolt 1 reads
            // Medium and Rapid 3 reads Extreme.
            card.ShowTower(Tower.IceBolt, 1, 0, 0, true);
            Assert.Equal("Medium", Shown(card.FireRateLabel));
            card.ShowTower(Tower.Rapid, 3, 0, 0, true);
            Assert.Equal("Extreme", Shown(card.FireRateLabel));

            // The fourth and fifth arguments give the same damage text here, 15-27, but only the
            // fourth tints the damage label; in this call the fire rate keeps the Normal colour.
            card.ShowTower(Tower.Earth, 1, 0.5, 0, false);
            Assert.Equal(("15-27", "Very Slow"), (card.DamageLabel.text, Shown(card.FireRateLabel)));
            Assert.Equal((new Color(0.92f, 0.42f, 0.48f), Normal), (card.DamageLabel.color, card.FireRateLabel.GetComponent<TextMeshPro>().color));
            card.ShowTower(Tower.Earth, 1, 0, 0.5, false);
            Assert.Equal(("15-27", Normal), (card.DamageLabel.text, card.DamageLabel.color));
        }

        [Fact]
        public void TrapAndSupportCardsHideTheStatsAndKeepOneCurrentType()
        {
            Fresh.App();
            TowerCardScript card = Card();
            // Each Show call clears the other kinds. A mine card hides the stats and sets
            // CurrentTowerType to None, a support card clears CurrentMineType, and the trap sale
            // view clears CurrentSupportType.
            card.ShowTower(Tower.Lightning, 1, 0, 0, false);
            card.ShowMine(Utils.MineType.Freeze);
            Assert.Equal((false, Tower.None, Utils.MineType.Freeze), (card.TowerStats.activeSelf, card.CurrentTowerType, card.CurrentMineType));
            Assert.Equal("Frost Trap", Shown(card.TitleLabel));

            card.ShowTowerSupport(Utils.SupportType.Gold);
            Assert.Equal(Utils.MineType.None, card.CurrentMineType);
            Assert.Equal("Treasure Totem", Shown(card.TitleLabel));
            card.ShowSellTrap(30);
            Assert.Equal(Utils.SupportType.None, card.CurrentSupportType);
            Assert.Equal("Sell this trap for 30 crystals.", Shown(card.DescriptionLabel));
        }

        [Fact]
        public void DamageRangeAndCooldownTakeTheirElementsModifiersAndAdvancedUpgrades()
        {
            Fresh.App();
            // Edits go straight into the live save, and Advanced is set for the four towers whose
            // advanced values are checked below.
            TowerUpgrade[] upgrades = Utils.playerSave.TowerUpgrades;
            upgrades[(int)Tower.Lightning].DamageModifier = 0.5;
            upgrades[(int)Tower.IceBolt].RangeModifier = 0.1f;
            foreach (Tower type in new[] { Tower.FireBomb, Tower.LongBolt, Tower.Rapid, Tower.Branching })
                upgrades[(int)type].Advanced = true;

            // Charging has no saved change, so 42 is its plain level-1 low damage. The last
            // Assert.Equal argument is the number of decimal places compared.
            Assert.Equal(42, Utils.GetTowerLowDamage(Tower.Charging, 1), 4);
            Assert.Equal(40.5, Utils.GetTowerLowDamage(Tower.FireBomb, 1), 4);
            Assert.Equal(112.5, Utils.GetTowerHighDamage(Tower.FireBomb, 3), 4);
            // IceBolt's converted range carries its 0.1 RangeModifier; the LongBolt, Rapid and
            // Branching values are read with Advanced set.
            Assert.Equal(203.5f, Utils.GetConvertedTowerRange(Tower.IceBolt, 1), 3);
            Assert.Equal(331.5f, Utils.GetTowerRange(Tower.LongBolt, 3), 3);
            Assert.Equal(0.264f, Utils.GetTowerCooldown(Tower.Rapid, 3), 4);
            Assert.Equal(1.9125f, Utils.GetTowerCooldown(Tower.Branching, 1), 4);
        }

        [Fact]
        public void UpgradeCostSaleValueAndXPFollowTheTowerKindAndLevel()
        {
            Fresh.App();
            PlayerSave save = Utils.playerSave;
            // A 0.2 cost modifier on Fire is in place for all three Fire levels checked.
            save.TowerUpgrades[(int)Tower.Fire].CostModifier = 0.2;
            Assert.Equal(new[] { 100, 40, 80 }, new[] { 1, 2, 3 }.Select(l => Utils.GetTowerUpgradeCost(Tower.Fire, l)));
            Assert.Equal(new[] { 160, 240 }, new[] { 1, 3 }.Select(l => Utils.GetTowerUpgradeCost(Tower.FireBomb, l)));
            // Tower.None costs 0 to upgrade, while Charging level 2 costs 250.
            Assert.Equal((250, 0), (Utils.GetTowerUpgradeCost(Tower.Charging, 2), Utils.GetTowerUpgradeCost(Tower.None, 2)));
            // Sale values rise with level: Earth 50, 75, 125 and Splash 200, 300, 425.
            Assert.Equal(new[] { 50, 75, 125 }, new[] { 1, 2, 3 }.Select(l => Utils.GetTowerSaleValue(Tower.Earth, l)));
            Assert.Equal(new[] { 200, 300, 425 }, new[] { 1, 2, 3 }.Select(l => Utils.GetTowerSaleValue(Tower.Splash, l)));

            double previous, next;
            // Without LongBolt unlocked, IceBolt level 3 has no next requirement, reported as -1;
            // once LongBolt is unlocked the requirement runs from 500 to 900.
            Utils.GetXPLevelRequirement(Tower.IceBolt, 3, out previous, out next);
            Assert.Equal(-1, next);
            save.Unlocked_LongBolt = true;
            Utils.GetXPLevelRequirement(Tower.IceBolt, 3, out previous, out next);
            Assert.Equal((500d, 900d), (previous, next));
            // LongBolt level 1 starts at 900, IceBolt level 3's upper bound, and LongBolt level 3
            // reports -1 for previous.
            Utils.GetXPLevelRequirement(Tower.LongBolt, 1, out previous, out next);
            Assert.Equal((900d, 1450d), (previous, next));
            Utils.GetXPLevelRequirement(Tower.LongBolt, 3, out previous, out next);
            Assert.Equal(-1, previous);
            // With 100 XP at Fire level 2 the values are 0 and 300, while 9999 XP at Rapid level 2
            // gives 650 for both.
            Utils.GetXPValues(Tower.Fire, 2, 100, out previous, out next);
            Assert.Equal((0d, 300d), (previous, next));
            Utils.GetXPValues(Tower.Rapid, 2, 9999, out previous, out next);
            Assert.Equal((650d, 650d), (previous, next));

            // Upgrading stays off until Unlocked_TowerUpgrades is set, even with 5000. After that,
            // IceBolt 1 passes at exactly 200 and fails at 199, and FrostBolt 3 fails even with
            // 9999.
            Assert.False(Utils.CanUpgrade(Tower.IceBolt, 1, 5000));
            save.Unlocked_TowerUpgrades = true;
            Assert.Equal((true, false), (Utils.CanUpgrade(Tower.IceBolt, 1, 200), Utils.CanUpgrade(Tower.IceBolt, 1, 199)));
            Assert.Equal((true, false), (Utils.CanUpgrade(Tower.FrostBolt, 2, 2100), Utils.CanUpgrade(Tower.FrostBolt, 3, 9999)));
        }
    }
}
