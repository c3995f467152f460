/*
 * Holds the live state of one level run: gold and crystals, tower and support counters, relic,
 * tutorial and mode flags, enemy spawn data, the active enemy list and the enemy path. The
 * constructor reads the level definition and the player save to set starting currency, tower
 * limits for the selected castle, and which elemental enemies appear. The buy and sell methods
 * move currency and keep the per-element build counters in step, and GetStackingBonusPercentage
 * reads those counters. Combat helpers walk ActiveEnemies to apply splash damage or a freeze,
 * while the play-time methods bank wall-clock time between pause and resume stamps into
 * SecondsPlayed.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Dig.Common;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dig.Common
{
	public class GameState
	{
		public ObscuredDouble SurvivalScore = 0;

		public double _gold;
		/// <summary>
		/// Writes are capped at 9999, so setting 10150 stores 9999; there is no lower bound, which
		/// is why the spending methods check the balance before subtracting.
		/// </summary>
		public double Gold
		{
			get{ return _gold; }
			set
			{
				_gold = value > 9999 ? 9999 : value;
			}
		}
		public int _crystal;
		/// <summary>
		/// Same 9999 cap as Gold, and likewise no lower bound.
		/// </summary>
		public int Crystal
		{
			get{ return _crystal; }
			set
			{
				_crystal = value > 9999 ? 9999 : value;
			}
		}
		public bool Relic1;
		public bool Relic2;
		public bool Relic3;
		public bool Relic4;
		public int Relics;
		/// <summary>
		/// Counts the four relic flags that are set, giving 0 to 4; Relics and RelicCount are
		/// separate fields and are not touched by this.
		/// </summary>
		public int RelicsCollected{
			get{
				return (Relic1 ? 1 : 0) + (Relic2 ? 1 : 0) + (Relic3 ? 1 : 0) + (Relic4 ? 1 : 0);
			}
		}
		public int RelicCount;
		public int _powerCrystals;
		public event System.EventHandler PowerOrbsUpdated;
		/// <summary>
		/// Stores the value capped at 99, then raises PowerOrbsUpdated with the value as passed in
		/// as the sender, so setting 120 stores 99 while handlers receive 120.
		/// </summary>
		public int PowerCrystals{
			get{ return _powerCrystals; }
			set{
				_powerCrystals = value > 99 ? 99 : value;
				if (PowerOrbsUpdated != null)
				{
					PowerOrbsUpdated(value, null);
				}
			}
		}
		public int DiamondsMined;
		public int DiamondsSpent;
		public int TowersRemaining;
		public int TowersRemainingMax;

		public bool GateActive = true;

		public int WaveNumber;
		public int WaveCount;
		public bool Gate2Active;

		public int SecondsPlayed;
		/// <summary>
		/// Wall-clock stamp of the last play-time update; UpdateSecondsPlayed adds the time since
		/// this stamp and then resets it.
		/// </summary>
		public DateTime SecondsPlayedTime = DateTime.Now;

		public int GameCastle;
		public LevelDefinition LevelDefinition;
		public List<EnemySpawnData> CurrentEnemySpawnData = new List<EnemySpawnData>();
		public List<EnemyScript> ActiveEnemies = new List<EnemyScript>();

		public int iceBuilt;
		public int fireBuilt;
		public int lightningBuilt;
		public int earthBuilt;

		public int BossY = -1;

		public int damageBuilt;
		public int XPBuilt;
		public int rangeBuilt;
		public int goldBuilt;

		public int trapsBuilt;

		public int EnemiesKilled;
		public int MineDetonationCount;
		public int EnemySpawnGroundLevel;
		public int NextEnemySpawnGroundLevel;
		/// <summary>
		/// Lowered by 0.0005 on every GetEnemyZIndex call, so each later call returns a smaller z
		/// than the one before.
		/// </summary>
		private float _enemyZIndex = 0;

		public bool EndGame;
		public bool MuteGameAudio;
		public bool BossTileDug;
		public bool Paused;
		public GameState.EndGameState EndState;
		public bool RelicMode;
		public bool SurvivalMode;
		public bool MapCollected;
		public bool MapAlreadyCollected;
		public bool RelicAlreadyCollected;

		public bool SelectionLocked = true;

		public System.Random random = new System.Random();

		public bool SpawnOppositeSide;

		public EnemyScript FinalBoss;
		public bool FinalBossMode;

		public bool OfferingVideoAd;

		public bool PowerOrbMode;

		public int skullEnemyCountBonus;
		public int skullEnemySpeedBonus;
		public int skullEnemyHPBonus;
		public int skullEnemyGoldBonus;

		public bool tutorial01_ShowDigHelp;
		public bool tutorial01_BuildIceTower;
		public bool tutorial01_BuildFireTower;
		public bool tutorial01_DigEnemies;
		public bool tutorial01_AffordTower;

		public bool tutorial02_ShowGameSpeed;
		public bool tutorial02_CanUpgradeTower;
		public bool tutorial02_UpgradeATower;
		public Vector3 tutorial02_UpgradeATowerPosition = Vector3.zero;

		public bool tutorial03_BuildIce;
		public bool tutorial03_BuildLightning;
		public bool tutorial03_BuildRange;

		public bool tutorial05_BuildTrap;
		public bool tutorial05_TrapSummary;

		public bool levelHasIceElementals;
		public bool levelHasFireElementals;
		public bool levelHasLightningElementals;
		public bool levelHasEarthElementals;

		public Utils.EnemyType NewlySeenEnemy;
		public int NewlySeenEnemyLevel;

		public List<GroundTileScript> Path = new List<GroundTileScript>();
		public List<Vector3> BossPath = new List<Vector3>();

		public ObjectPoolManager ObjectPool;

		public bool speedMode;
		/// <summary>
		/// 2.5 while speedMode is on, otherwise 1.
		/// </summary>
		public float SpeedModifier{
			get{
				return speedMode ? 2.5f : 1.0f;
			}
		}

		/// <summary>
		/// Level number -1 selects survival mode and skips the save lookup; any other number
		/// indexes playerSave.LevelData. Relic mode is on when the map was found earlier but the
		/// relic was not.
		/// </summary>
		public GameState(LevelDefinition definition)
		{
			if (definition.LevelNumber == -1)
			{
				//SURVIVAL MODE ON
				SurvivalMode = true;
			}
			else
			{
				MapAlreadyCollected = Utils.playerSave.LevelData[definition.LevelNumber].MapFound;
				RelicAlreadyCollected = Utils.playerSave.LevelData[definition.LevelNumber].Relic;
				RelicMode = MapAlreadyCollected && !RelicAlreadyCollected;
				SurvivalMode = false;
			}

			// With both gold bonuses and the treasure-map bonus this gives 200 + 50 + 100 + 100 =
			// 450; survival runs never get the map bonus because MapAlreadyCollected stays false.
			Gold = 200;
			Gold += Utils.playerSave.GoldBonus1 ? 50 : 0;
			Gold += Utils.playerSave.GoldBonus2 ? 100 : 0;
			Gold += MapAlreadyCollected && Utils.playerSave.TreasureMapGold ? 100 : 0;

			// Crystals start at 0, 100 or 200 depending on the two unlocks.
			Crystal = Utils.playerSave.Unlocked_Crystal ? 100 : 0;
			Crystal += Utils.playerSave.CrystalBonus1 ? 100 : 0;

			this.LevelDefinition = definition;
			GameCastle = Utils.GetSelectedCastle();

			// Castles 2 and 3 allow 7 towers and open the second gate, castle 1 allows 8, and any
			// other value 10; TowersRemainingMax and TowersRemaining start equal.
			switch(GameCastle)
			{
			case 3:
				TowersRemainingMax = TowersRemaining = 7;
				GateActive = true;
				Gate2Active = true;
				break;
			case 2:
				TowersRemainingMax = TowersRemaining = 7;
				GateActive = true;
				Gate2Active = true;
				break;
			case 1:
				TowersRemainingMax = TowersRemaining = 8;
				GateActive = true;
				Gate2Active = false;
				break;
			default:
				TowersRemainingMax = TowersRemaining = 10;
				GateActive = true;
				Gate2Active = false;
				break;
			}

			// Sets one flag per elemental type found anywhere in the level's spawn list; other
			// enemy types leave the flags false.
			foreach(EnemySpawnData sd in this.LevelDefinition.EnemySpawns)
			{
				if (sd.EnemyType == Utils.EnemyType.IceElemental)
				{
					levelHasIceElementals = true;
				}
				else if (sd.EnemyType == Utils.EnemyType.FireElemental)
				{
					levelHasFireElementals = true;
				}
				else if (sd.EnemyType == Utils.EnemyType.LightningElemental)
				{
					levelHasLightningElementals = true;
				}
				else if (sd.EnemyType == Utils.EnemyType.EarthElemental)
				{
					levelHasEarthElementals = true;
				}
			}
		}

		/// <summary>
		/// Collects every spawn entry for the current EnemySpawnGroundLevel that still has enemies,
		/// applying relic bonuses and the start delay to the shared entry itself before adding it.
		/// The walk runs from last to first, so entries join CurrentEnemySpawnData in reverse
		/// definition order. The list is not cleared here, so true means it is non-empty, including
		/// entries from earlier calls.
		/// </summary>
		public bool SetNextEnemyData(float startDelay)
		{
			for(int i = this.LevelDefinition.EnemySpawns.Count - 1; i >= 0; i--)
			{
				if (this.LevelDefinition.EnemySpawns[i].GroundLevel == EnemySpawnGroundLevel &&
					this.LevelDefinition.EnemySpawns[i].EnemyCount > 0)
				{
					this.LevelDefinition.EnemySpawns[i].SetRelicEnemyBonuses();
					this.LevelDefinition.EnemySpawns[i].AddStartDelay(startDelay);
					CurrentEnemySpawnData.Add(this.LevelDefinition.EnemySpawns[i]);
				}
			}

			return CurrentEnemySpawnData.Count > 0;
		}

		public void IncrementEnemyKillCount()
		{
			EnemiesKilled ++;
		}

		//returns false if not enough gold available
		public bool BuyTower(Utils.TowerType type, int cost)
		{
			// For example with 150 gold and cost 200 the difference is negative, so neither gold
			// nor any counter changes.
			if ((Gold - cost) < 0)
				return false;

			Gold -= cost;

			// Only the four base tower types bump a counter here; any other type still pays the
			// cost.
			switch(type)
			{
			case Utils.TowerType.IceBolt:
				iceBuilt ++;
				break;
			case Utils.TowerType.Fire:
				fireBuilt ++	;
				break;
			case Utils.TowerType.Lightning:
				lightningBuilt++;
				break;
			case Utils.TowerType.Earth:
				earthBuilt ++;
				break;
			}

			return true;
		}

		/// <summary>
		/// Mirrors BuyTower but spends crystals and bumps one of the four support counters.
		/// </summary>
		public bool BuySupport(Utils.SupportType type, int cost)
		{
			if ((Crystal - cost) < 0)
				return false;

			Crystal -= cost;

			switch(type)
			{
			case Utils.SupportType.Damage:
				damageBuilt++;
				break;
			case Utils.SupportType.XP:
				XPBuilt++;
				break;
			case Utils.SupportType.Range:
				rangeBuilt ++;
				break;
			case Utils.SupportType.Gold:
				goldBuilt ++;
				break;
			}

			return true;
		}

		public int GeTowerCount()
		{
			return iceBuilt + fireBuilt + earthBuilt + lightningBuilt;
		}

		public int GetSupportCount()
		{
			return damageBuilt + rangeBuilt + XPBuilt + goldBuilt;
		}

		/// <summary>
		/// Refunds sellPrice, still subject to the 9999 cap, and decrements the counter of the
		/// element whose base type or one of its two listed variants matches; a type outside these
		/// groups only refunds.
		/// </summary>
		public void SellTower(Utils.TowerType type, int sellPrice)
		{
			Gold += sellPrice;

			if (type == Utils.TowerType.IceBolt ||
				type == Utils.TowerType.LongBolt ||
				type == Utils.TowerType.FrostBolt)
			{
				iceBuilt--;
			}
			else if (type == Utils.TowerType.Fire ||
				type == Utils.TowerType.Rapid ||
				type == Utils.TowerType.FireBomb)
			{
				fireBuilt--;
			}
			else if (type == Utils.TowerType.Lightning ||
				type == Utils.TowerType.Branching ||
				type == Utils.TowerType.Charging)
			{
				lightningBuilt --;
			}
			else if (type == Utils.TowerType.Earth ||
				type == Utils.TowerType.Splash ||
				type == Utils.TowerType.Concussion)
			{
				earthBuilt --;
			}
		}

		/// <summary>
		/// Refunds crystals and decrements the matching support counter; an unmatched type only
		/// refunds.
		/// </summary>
		public void SellSupportTower(Utils.SupportType type, int sellPrice)
		{
			Crystal += sellPrice;

			if (type == Utils.SupportType.Damage)
			{
				damageBuilt--;
			}
			else if (type == Utils.SupportType.Range)
			{
				rangeBuilt--;
			}
			else if (type == Utils.SupportType.XP)
			{
				XPBuilt--;
			}
			else if (type == Utils.SupportType.Gold)
			{
				goldBuilt--;
			}
		}

		/// <summary>
		/// Returns the built count for the tower's element divided by 50 when the player owns that
		/// element's stacking upgrade, else 0; for example 5 fire towers with the fire upgrade give
		/// 0.1.
		/// </summary>
		public double GetStackingBonusPercentage(Utils.TowerType type)
		{
			if (Utils.IsIceTowerType(type) && Utils.playerSave.HasIceStackingUpgrade())
			{
				return ((double)iceBuilt / 50.0);
			}
			else if (Utils.IsFireTowerType(type) && Utils.playerSave.HasFireStackingUpgrade())
			{
				return ((double)fireBuilt / 50.0);
			}
			else if (Utils.IsLightningTowerType(type) && Utils.playerSave.HasLightningStackingUpgrade())
			{
				return ((double)lightningBuilt / 50.0);
			}
			else if (Utils.IsEarthTowerType(type) && Utils.playerSave.HasEarthStackingUpgrade())
			{
				return ((double)earthBuilt / 50.0);
			}

			return 0;
		}

		/// <summary>
		/// Flying enemies get an extra -0.25; the first call for a flying enemy returns -0.0005 -
		/// 0.25 = -0.2505.
		/// </summary>
		public float GetEnemyZIndex(bool isFlying, bool isOnTop)
		{
			float offset = (isFlying) ? -0.25f : 0;
			_enemyZIndex -= 0.0005f;
			return _enemyZIndex + offset;
		}

		/// <summary>
		/// Same balance check as BuyTower, with no counter change.
		/// </summary>
		public bool SpendGold(int cost)
		{
			if ((Gold - cost) >= 0)
			{
				Gold -= cost;
				return true;
			}

			return false;
		}

		//returns false if not enough crystals available
		public bool BuyTrap(int cost)
		{
			if ((Crystal - cost) < 0)
				return false;

			// Also counts the trap in trapsBuilt once the crystals are taken.
			Crystal -= cost;

			trapsBuilt ++;

			return true;
		}

		/// <summary>
		/// Gives the projectile an explosion force sized by its damage, then hits every active
		/// enemy within radius of the origin, stunning first when stunDuration is positive. With
		/// fall-off on, every enemy other than targetEnemy takes half damage, or 65% with the Earth
		/// Special1 upgrade, so 40 damage becomes 20 or 26. pd.Damage is restored after each hit,
		/// so cuts never compound. Ten or more kills in one call unlock an achievement.
		/// </summary>
		public void DealSplashDamage(Vector2 worldOrigin, float radius, ProjectileData pd, float stunDuration, bool damageFallOff, EnemyScript targetEnemy)
		{
			int i;
			int killCount = 0;
			double originalDamage = pd.Damage;

			pd.ExplosionForce = new ExplosionForce(worldOrigin, radius, (float)pd.Damage);

			// Walking from the end keeps the indexes still to visit valid if a hit removes the
			// enemy at i from the list.
			for(i = ActiveEnemies.Count - 1; i >= 0; i--)
			{
				if (ActiveEnemies[i] != null && ActiveEnemies[i].IsActive())
				{
					if (Vector2.Distance(worldOrigin, ActiveEnemies[i].Position_World2D) <= radius)
					{
						if (stunDuration > 0)
						{
							ActiveEnemies[i].Stun(stunDuration);
						}

						if (damageFallOff)
						{
							if (targetEnemy == null || targetEnemy != ActiveEnemies[i])
							{
								pd.Damage = pd.Damage * ((Utils.playerSave.TowerUpgrades[(int)Utils.TowerType.Earth].Special1) ? 0.65 : 0.5);
							}
						}

						if (ActiveEnemies[i].Hit(pd))
						{
							killCount ++;
						}

						pd.Damage = originalDamage;
					}
				}
			}

			if (killCount >= 10)
			{
				Utils.playerData.UnlockAchievement(PlayerData.AchievementKey.SplashDamageKills_10);
			}
		}

		public void FreezeAllEnemies()
		{
			// A zero-damage projectile that carries a forced freeze with FreezeDuration 15,
			// applied to every active enemy through the normal Hit path.
			ProjectileData freeze = new ProjectileData(0);
			freeze.FreezeDuration = 15;
			freeze.ForceFreeze = true;

			for(int i = ActiveEnemies.Count - 1; i >= 0; i--)
			{
				if (ActiveEnemies[i] != null && ActiveEnemies[i].IsActive())
				{
					ActiveEnemies[i].Hit(freeze);
				}
			}
		}

		/// <summary>
		/// Picks waypoints by the X of the last tile in Path, handling values 0 to 4; each list
		/// runs from above the origin down to the origin, starting one or two tiles to the side for
		/// the outer cases. Any other X leaves BossPath empty, and an empty Path makes the index
		/// fail.
		/// </summary>
		public void CreateBossPath(Vector3 origin)
		{
			BossPath.Clear();

			switch((int)Path[Path.Count - 1].X)
			{
			case 0:
				//from west castle
				BossPath.Add(origin + new Vector3(-Utils.GroundTileSize * 2, Utils.GroundTileSize * 2 + 60, 0));
				BossPath.Add(origin + new Vector3(-Utils.GroundTileSize * 2, Utils.GroundTileSize * 2, 0));
				BossPath.Add(origin + new Vector3(-Utils.GroundTileSize * 2, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(-Utils.GroundTileSize, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize, 0));
				BossPath.Add(origin);
				break;
			case 1:
				//from northwest castle
				BossPath.Add(origin + new Vector3(-Utils.GroundTileSize, Utils.GroundTileSize * 2 + 60, 0));
				BossPath.Add(origin + new Vector3(-Utils.GroundTileSize, Utils.GroundTileSize * 2, 0));
				BossPath.Add(origin + new Vector3(-Utils.GroundTileSize, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize, 0));
				BossPath.Add(origin);
				break;
			case 2:
				//from north castle
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize * 2 + 60, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize * 2, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize, 0));
				BossPath.Add(origin);
				break;
			case 3:
				//from northeast castle
				BossPath.Add(origin + new Vector3(Utils.GroundTileSize, Utils.GroundTileSize * 2 + 60, 0));
				BossPath.Add(origin + new Vector3(Utils.GroundTileSize, Utils.GroundTileSize * 2, 0));
				BossPath.Add(origin + new Vector3(Utils.GroundTileSize, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize, 0));
				BossPath.Add(origin);
				break;
			case 4:
				//from east castle
				BossPath.Add(origin + new Vector3(Utils.GroundTileSize * 2, Utils.GroundTileSize * 2 + 60, 0));
				BossPath.Add(origin + new Vector3(Utils.GroundTileSize * 2, Utils.GroundTileSize * 2, 0));
				BossPath.Add(origin + new Vector3(Utils.GroundTileSize * 2, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(Utils.GroundTileSize, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize + 20, 0));
				BossPath.Add(origin + new Vector3(0, Utils.GroundTileSize, 0));
				BossPath.Add(origin);
				break;
			}
		}

		/// <summary>
		/// Pausing banks the elapsed time; resuming only resets the stamp, so the span between a
		/// pause and the next resume is not counted.
		/// </summary>
		public void LogSecondsPlayed(bool isPausing)
		{
			if (isPausing)
			{
				UpdateSecondsPlayed();
			}
			else
			{
				SecondsPlayedTime = DateTime.Now;
			}
		}

		public void UpdateSecondsPlayed()
		{
			// Convert.ToInt32 rounds to the nearest whole second, so 2.6 s adds 3; a span that is
			// not positive, such as after the clock moves back, adds nothing.
			TimeSpan span = new TimeSpan(DateTime.Now.Ticks - SecondsPlayedTime.Ticks);
			if (span.TotalSeconds > 0)
			{
				SecondsPlayed += Convert.ToInt32(span.TotalSeconds);
			}

			SecondsPlayedTime = DateTime.Now;

			Debug.Log("Game Seconds Played: " + SecondsPlayed.ToString());
		}

		/// <summary>
		/// Brings the count up to date first, which also resets the stamp.
		/// </summary>
		public int GetTotalGameTime()
		{
			UpdateSecondsPlayed();

			return SecondsPlayed;
		}

		/// <summary>
		/// Linear search returning the tile before gts, or null when gts is the first tile or is
		/// not in Path.
		/// </summary>
		public GroundTileScript GetPreviousTileInPath(GroundTileScript gts)
		{
			for(int i = 0; i < Path.Count; i ++)
			{
				if (Path[i] == gts)
				{
					if (i > 0)
					{
						return Path[i - 1];
					}
					else
					{
						return null;
					}
				}
			}

			return null;
		}

		public enum EndGameState
		{
			None,
			BossKilled,
			StonesZero,
			DeadEnd,
			Surrendered
		}
	}
}
