/*
 * Drives one info card that shows a tower, a support, a trap (mine) or a sell prompt. Each public
 * Show method first calls ClearCurrentType to reset the type fields and hide the stats block. It
 * then fills the title and description through I2 localization terms, tints the title and
 * activates the card. Only ShowTower turns the stats block back on, building a damage range and a
 * fire-rate term from Utils level tables, power-orb bonuses and the bonuses passed in. The three
 * GetColor overloads pick the title tint for each tower element, support kind or mine kind.
 */
using Dig.Common;
using I2.Loc;
using System;
using TMPro;
using UnityEngine;

namespace Dig
{
	public class TowerCardScript : MonoBehaviour
	{
		/// <summary>
		/// Only ShowTower sets this. ClearCurrentType resets it to None, so after any Show call at
		/// most one of the three Current type fields is not None.
		/// </summary>
		public Utils.TowerType CurrentTowerType;

		public Utils.SupportType CurrentSupportType;

		public Utils.MineType CurrentMineType = Utils.MineType.None;

		/// <summary>
		/// -1 means no tower is shown. ClearCurrentType restores it, and only ShowTower writes a
		/// real level.
		/// </summary>
		public int CurrentTowerTypeLevel = -1;

		public Localize TitleLabel;

		public Localize DescriptionLabel;

		public GameObject TowerStats;

		public TextMeshPro DamageLabel;

		public Localize FireRateLabel;

		/// <summary>
		/// Damage label color when no bonus applies; the fire rate label also uses it when there is
		/// no power crystal.
		/// </summary>
		private Color textColor_Normal = new Color(0.95f, 0.95f, 0.95f);

		private Color textColor_DamageBonus = new Color(0.92f, 0.42f, 0.48f);

		private Color textColor_PowerOrbBonus = new Color(0.94f, 0.41f, 0f);

		/// <summary>
		/// Last computed damage bounds, written only by ShowTower and kept after it returns.
		/// </summary>
		private double baseLowDamage;

		private double baseHighDamage;

		private void Awake()
		{
		}

		private void Start()
		{
		}

		private void Update()
		{
		}

		public bool IsVisible()
		{
			return this.gameObject.activeSelf;
		}

		/// <summary>
		/// Every Show method calls this first, so an earlier tower, support or trap leaves no stale
		/// type or level. The stats block stays hidden unless ShowTower turns it back on.
		/// </summary>
		private void ClearCurrentType()
		{
			this.CurrentTowerType = Utils.TowerType.None;
			this.CurrentSupportType = Utils.SupportType.None;
			this.CurrentMineType = Utils.MineType.None;
			this.CurrentTowerTypeLevel = -1;
			this.TowerStats.SetActive(false);
		}

		public void ShowMine(Utils.MineType type)
		{
			this.ClearCurrentType();
			this.CurrentMineType = type;
			// The tint comes from the mine overload of GetColor. A type outside the four cases
			// below gets white and leaves the labels' earlier terms in place.
			this.TitleLabel.GetComponent<TextMeshPro>().color = this.GetColor(type);
			this.DescriptionLabel.gameObject.SetActive(true);
			// Trap, support and sell cards use a description box 110 high. ShowTower shrinks it to
			// 65 while the stats block is visible.
			this.DescriptionLabel.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 110f);
			this.gameObject.SetActive(true);
			switch (type)
			{
			case Utils.MineType.Damage:
				this.TitleLabel.SetTerm("Trap/Damage_Name");
				this.DescriptionLabel.SetTerm("Trap/Damage_Desc_BuildMenu");
				break;
			case Utils.MineType.Freeze:
				this.TitleLabel.SetTerm("Trap/Freeze_Name");
				this.DescriptionLabel.SetTerm("Trap/Freeze_Desc_BuildMenu");
				break;
			case Utils.MineType.Acid:
				this.TitleLabel.SetTerm("Trap/Acid_Name");
				this.DescriptionLabel.SetTerm("Trap/Acid_Desc_BuildMenu");
				break;
			case Utils.MineType.Sticky:
				this.TitleLabel.SetTerm("Trap/Sticky_Name");
				this.DescriptionLabel.SetTerm("Trap/Sticky_Desc_BuildMenu");
				break;
			}
		}

		public void ShowTowerSupport(Utils.SupportType type)
		{
			this.ClearCurrentType();
			this.CurrentSupportType = type;
			this.TitleLabel.GetComponent<TextMeshPro>().color = this.GetColor(type);
			this.DescriptionLabel.gameObject.SetActive(true);
			this.DescriptionLabel.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 110f);
			this.gameObject.SetActive(true);
			// As in ShowMine, a support type with no case keeps whatever terms the labels already
			// held.
			switch (type)
			{
			case Utils.SupportType.Damage:
				this.TitleLabel.SetTerm("Support/Damage_Name");
				this.DescriptionLabel.SetTerm("Support/Damage_Desc_BuildMenu");
				break;
			case Utils.SupportType.Range:
				this.TitleLabel.SetTerm("Support/Range_Name");
				this.DescriptionLabel.SetTerm("Support/Range_Desc_BuildMenu");
				break;
			case Utils.SupportType.XP:
				this.TitleLabel.SetTerm("Support/XP_Name");
				this.DescriptionLabel.SetTerm("Support/XP_Desc_BuildMenu");
				break;
			case Utils.SupportType.Gold:
				this.TitleLabel.SetTerm("Support/Gold_Name");
				this.DescriptionLabel.SetTerm("Support/Gold_Desc_BuildMenu");
				break;
			}
		}

		public void ShowTower(TowerScript ts)
		{
			// Unpacks a live tower's type, level, damage bonuses and power-crystal flag into the
			// full overload.
			this.ShowTower(ts.Type, ts.Level, ts.CurrentDamageBonus, ts.StackingBonusPercentage, ts.hasPowerCrystal);
		}

		public void ShowTower(Utils.TowerType type, int Level, double damageBonus, double stackingBonus, bool hasPowerCrystal)
		{
			this.ClearCurrentType();
			this.CurrentTowerType = type;
			this.CurrentTowerTypeLevel = Level;
			this.TowerStats.SetActive(true);
			this.gameObject.SetActive(true);
			this.TitleLabel.GetComponent<TextMeshPro>().color = this.GetColor(type);
			// Written as plain text instead of a term so the level can be appended. The uppercased
			// translation of "Tower/<type>_Name" becomes e.g. "NAME - 3".
			this.TitleLabel.GetComponent<TextMeshPro>().text = LocalizationManager.GetTermTranslation("Tower/" + type.ToString() + "_Name", true, 0, true, false, null, null).ToUpper() + " - " + Level.ToString();
			this.DescriptionLabel.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 65f);
			this.DescriptionLabel.SetTerm("Tower/" + type.ToString() + "_Desc_BuildMenu");
			// The power-orb multiplier is applied to the table damage first, and the summed
			// percentage bonuses are added after. Example: low damage 10, orb bonus 1.5,
			// damageBonus 0.2 and stackingBonus 0 give 15, then 15 + 15*0.2 = 18.
			this.baseLowDamage = Utils.GetTowerLowDamage(type, Level) * (hasPowerCrystal ? Utils.playerSave.GetPowerOrbDamageBonus() : 1f);
			this.baseHighDamage = Utils.GetTowerHighDamage(type, Level) * (hasPowerCrystal ? Utils.playerSave.GetPowerOrbDamageBonus() : 1f);
			this.baseLowDamage += this.baseLowDamage * (damageBonus + stackingBonus);
			this.baseHighDamage += this.baseHighDamage * (damageBonus + stackingBonus);
			this.DamageLabel.text = Math.Round(this.baseLowDamage, 0) + "-" + Math.Round(this.baseHighDamage, 0);
			// A power crystal decides the color before any other bonus. Otherwise only a
			// damageBonus above zero tints it, so a stacking bonus alone keeps the normal color.
			this.DamageLabel.color = ((!hasPowerCrystal) ? ((damageBonus > 0.0) ? this.textColor_DamageBonus : this.textColor_Normal) : this.textColor_PowerOrbBonus);
			// The speed bonus divides the cooldown. A 2.0 cooldown with a bonus of 2 becomes 1.0,
			// which maps to Speed3.
			this.SetFireRateLocaliseKey(Utils.GetTowerCooldown(type, Level) / (hasPowerCrystal ? Utils.playerSave.GetPowerOrbSpeedBonus() : 1f));
			this.FireRateLabel.GetComponent<TextMeshPro>().color = ((!hasPowerCrystal) ? this.textColor_Normal : this.textColor_PowerOrbBonus);
		}

		public void ShowSellTower(int price)
		{
			this.ClearCurrentType();
			this.TitleLabel.GetComponent<TextMeshPro>().color = new Color(0.97f, 0.65f, 0f);
			this.DescriptionLabel.gameObject.SetActive(true);
			this.DescriptionLabel.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 110f);
			this.gameObject.SetActive(true);
			this.TitleLabel.SetTerm("Label/SellTower");
			// The description text is set directly, with the price in place of the "[X]"
			// placeholder; price 40 turns "[X]" into "40".
			this.DescriptionLabel.GetComponent<TextMeshPro>().text = LocalizationManager.GetTermTranslation("Label/SellTowerDesc", true, 0, true, false, null, null).Replace("[X]", price.ToString());
		}

		public void ShowSellSupport(int price)
		{
			this.ClearCurrentType();
			this.TitleLabel.GetComponent<TextMeshPro>().color = new Color(0.97f, 0.65f, 0f);
			this.DescriptionLabel.gameObject.SetActive(true);
			this.DescriptionLabel.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 110f);
			this.gameObject.SetActive(true);
			this.TitleLabel.SetTerm("Label/SellSupport");
			this.DescriptionLabel.GetComponent<TextMeshPro>().text = LocalizationManager.GetTermTranslation("Label/SellSupportDesc", true, 0, true, false, null, null).Replace("[X]", price.ToString());
		}

		public void ShowSellTrap(int price)
		{
			this.ClearCurrentType();
			this.TitleLabel.GetComponent<TextMeshPro>().color = new Color(0.97f, 0.65f, 0f);
			this.DescriptionLabel.gameObject.SetActive(true);
			this.DescriptionLabel.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 110f);
			this.gameObject.SetActive(true);
			this.TitleLabel.SetTerm("Label/SellTrap");
			this.DescriptionLabel.GetComponent<TextMeshPro>().text = LocalizationManager.GetTermTranslation("Label/SellTrapDesc", true, 0, true, false, null, null).Replace("[X]", price.ToString());
		}

		public void UpdateOverChargeDamage(double overChargeDamage)
		{
		}

		private void SetText(TextMeshPro label, string text)
		{
			label.text = text;
		}

		private void SetText(TextMeshPro label, string text, Color color)
		{
			label.text = text;
			label.color = color;
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public void Unhide()
		{
			this.gameObject.SetActive(true);
		}

		/// <summary>
		/// Checks run in order, so a type matching more than one element predicate gets the first
		/// color found. A type matching none falls back to white.
		/// </summary>
		private Color GetColor(Utils.TowerType type)
		{
			if (Utils.IsIceTowerType(type))
			{
				return new Color(0.51f, 0.73f, 0.88f);
			}
			if (Utils.IsFireTowerType(type))
			{
				return new Color(0.91f, 0.33f, 0.25f);
			}
			if (Utils.IsLightningTowerType(type))
			{
				return new Color(1f, 0.93f, 0f);
			}
			if (Utils.IsEarthTowerType(type))
			{
				return new Color(1f, 0.62f, 0.14f);
			}
			return new Color(1f, 1f, 1f);
		}

		/// <summary>
		/// The Damage color equals textColor_DamageBonus. Values not listed fall back to white.
		/// </summary>
		private Color GetColor(Utils.SupportType type)
		{
			if (type == Utils.SupportType.Damage)
			{
				return new Color(0.92f, 0.42f, 0.48f);
			}
			if (type == Utils.SupportType.Range)
			{
				return new Color(0.51f, 0.89f, 0.8f);
			}
			if (type == Utils.SupportType.XP)
			{
				return new Color(0.95f, 0.83f, 0.93f);
			}
			if (type == Utils.SupportType.Gold)
			{
				return new Color(1f, 0.79f, 0.22f);
			}
			return new Color(1f, 1f, 1f);
		}

		/// <summary>
		/// Mine colors reuse the tower palette: Damage matches fire, Freeze matches ice and Acid
		/// matches lightning.
		/// </summary>
		private Color GetColor(Utils.MineType type)
		{
			if (type == Utils.MineType.Damage)
			{
				return new Color(0.91f, 0.33f, 0.25f);
			}
			if (type == Utils.MineType.Freeze)
			{
				return new Color(0.51f, 0.73f, 0.88f);
			}
			if (type == Utils.MineType.Acid)
			{
				return new Color(1f, 0.93f, 0f);
			}
			if (type == Utils.MineType.Sticky)
			{
				return new Color(0f, 0.57f, 0.27f);
			}
			return new Color(1f, 1f, 1f);
		}

		/// <summary>
		/// Thresholds are tested from slowest to fastest, and the first band reached wins. A
		/// cooldown of 3 or more gives Speed1, 0.27 up to 0.5 gives Speed5, and anything below 0.27
		/// gives Speed6.
		/// </summary>
		private void SetFireRateLocaliseKey(float cooldown)
		{
			if (cooldown >= 3f)
			{
				this.FireRateLabel.SetTerm("Tower/FireRate_Speed1");
			}
			else if (cooldown >= 1.5f)
			{
				this.FireRateLabel.SetTerm("Tower/FireRate_Speed2");
			}
			else if (cooldown >= 1f)
			{
				this.FireRateLabel.SetTerm("Tower/FireRate_Speed3");
			}
			else if (cooldown >= 0.5f)
			{
				this.FireRateLabel.SetTerm("Tower/FireRate_Speed4");
			}
			else if (cooldown >= 0.27f)
			{
				this.FireRateLabel.SetTerm("Tower/FireRate_Speed5");
			}
			else
			{
				this.FireRateLabel.SetTerm("Tower/FireRate_Speed6");
			}
		}
	}
}
