/*
 * Describes one level as a grid of 30 rows by 5 columns of tile codes, plus its enemy spawns and
 * per-level lock flags for towers, supports and mines. A row whose first cell is "B" is a boss row
 * and ends the level; a non-empty first cell other than "B" marks a ground row. Tile tests look
 * for letters anywhere in a cell string, and lock queries combine the level's "N" flags with the
 * player's saved unlocks.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

namespace Dig.Common
{
    /// <summary>
    /// This class defines a level instance.
    /// </summary>
    public class LevelDefinition
    {
        public int LevelNumber;
        /// <summary>
        /// Indexed [row][column]. The constructor fills every cell with an empty string, so the
        /// cell tests never meet null in a newly built level.
        /// </summary>
        public string[][] Rows;
        private string[] TowerLocks;
        private string[] SupportLocks;
        private string[] MineLocks;
        public List<EnemySpawnData> EnemySpawns = new List<EnemySpawnData>();
        /// <summary>
        /// Fixed row count used for the grid size and for every row bound check; the constructor
        /// fixes the column count at 5.
        /// </summary>
        private int RowLength = 30;

        public LevelDefinition(int levelNumber)
        {
            LevelNumber = levelNumber;
            Rows = new string[RowLength][];

            for(int i = 0; i < RowLength; i++)
            {
                Rows[i] = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            }
        }

        /// <summary>
        /// The first boss row counts as the last row: a "B" in row 12 gives a length of 13. With no
        /// boss row, all 30 rows count.
        /// </summary>
        public int LevelLength
        {
            get
            {
                for (int i = 0; i < RowLength; i++)
                {
                    if (Rows[i][0] == "B")
                    {
                        return i + 1;
                    }
                }
                return RowLength;
            }
        }

        /// <summary>
        /// Out-of-range rows return false instead of throwing, and an empty first cell means the
        /// row is not ground.
        /// </summary>
        public bool IsGroundRow(int row)
        {
            if (row >= 0 && row < RowLength && Rows[row][0] != "B" && Rows[row][0] != string.Empty)
            {
                return true;
            }
            else
                return false;
        }

        public bool IsBossRow(int row)
        {
            if (row >= 0 && row < RowLength && Rows[row][0] == "B")
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Callers must pass a non-negative y and an x from 0 to 4; a y at or beyond the row count
        /// returns false. A cell matches if its code contains X, T, R or L anywhere, so "XR"
        /// matches.
        /// </summary>
        public bool IsStoneOrLavaTile(int x, int y)
        {
            if (y < Rows.Length)
            {
                if (Rows[y] != null)
                {
                    if ((Rows[y][x].Contains("X")) || (Rows[y][x].Contains("T")) || (Rows[y][x].Contains("R")) || (Rows[y][x].Contains("L")))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts cells, not letters: a cell counts once however many R's it holds. Because the
        /// test is Contains, any multi-letter code that includes R also counts.
        /// </summary>
        public int GetRelicCount()
        {
            int relicCount = 0;

            for (int j = 0; j < Rows.Length; j++)
            {
                if (Rows[j] != null)
                {
                    for (int i = 0; i < Rows[j].Length; i++)
                    {
                        if (Rows[j][i].Contains("R"))
                        {
                            relicCount++;
                        }
                    }
                }
            }

            return relicCount;
        }

        /// <summary>
        /// A wave is a distinct GroundLevel among the spawns: spawns at ground levels 2, 2 and 5
        /// give 2 waves, and no spawns give 0.
        /// </summary>
        public int GetWaveCount()
        {
            List<int> groundLevelsSpawned = new List<int>();

            for(int i = 0; i < EnemySpawns.Count; i++)
            {
                if(!groundLevelsSpawned.Contains( EnemySpawns[i].GroundLevel))
                {
                    groundLevelsSpawned.Add(EnemySpawns[i].GroundLevel);
                }
            }

            return groundLevelsSpawned.Count;
        }

        /// <summary>
        /// Each string is upper-cased and split on commas into at most 4 parts, the fourth keeping
        /// any later commas; "y,n,y" gives ["Y","N","Y"]. Only an exact "N" locks, so " N" with a
        /// space does not. The Is...Locked methods read these arrays.
        /// </summary>
        public void SetLocks(string towerLocks, string supportLocks, string mineLocks)
        {
            TowerLocks = towerLocks.ToUpper().Split(new char[] { ',' }, 4);
            SupportLocks = supportLocks.ToUpper().Split(new char[] { ',' }, 4);
            MineLocks = mineLocks.ToUpper().Split(new char[] { ',' }, 4);
        }

        /// <summary>
        /// The first four tower types are locked when their slot is "N", and Lightning and Earth
        /// also stay locked until the save unlocks them. The other types depend only on the save. A
        /// null array before SetLocks, or an index past its end, throws inside the try and the
        /// method returns false. For example, with "Y,N", Lightning returns false without its save
        /// flag being read. Unlisted types also return false.
        /// </summary>
        public bool IsTowerLocked(Utils.TowerType type)
        {
            try
            {
                switch (type)
                {
                    case Utils.TowerType.IceBolt:
                        return TowerLocks[0] == "N";
                    case Utils.TowerType.Fire:
                        return TowerLocks[1] == "N";
                    case Utils.TowerType.Lightning:
                        return TowerLocks[2] == "N" || (Utils.playerSave.Unlocked_Lightning == false);
                    case Utils.TowerType.Earth:
                        return TowerLocks[3] == "N" || (Utils.playerSave.Unlocked_Earth == false);
                    case Utils.TowerType.LongBolt:
                        return Utils.playerSave.Unlocked_LongBolt == false;
                    case Utils.TowerType.FrostBolt:
                        return Utils.playerSave.Unlocked_Frostbolt == false;
                    case Utils.TowerType.Rapid:
                        return Utils.playerSave.Unlocked_Rapid == false;
                    case Utils.TowerType.FireBomb:
                        return Utils.playerSave.Unlocked_FireBomb == false;
                    case Utils.TowerType.Branching:
                        return Utils.playerSave.Unlocked_Branching == false;
                    case Utils.TowerType.Charging:
                        return Utils.playerSave.Unlocked_Charging == false;
                    case Utils.TowerType.Splash:
                        return Utils.playerSave.Unlocked_Splash == false;
                    case Utils.TowerType.Concussion:
                        return Utils.playerSave.Unlocked_Concussion == false;
                }
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Same pattern as the tower check: a slot of "N" or a missing save unlock locks the
        /// support. An unset or short array falls through to false.
        /// </summary>
        public bool IsSupportLocked(Utils.SupportType type)
        {
            try
            {
                switch (type)
                {
                    case Utils.SupportType.Damage:
                        return SupportLocks[0] == "N" || Utils.playerSave.Unlocked_DamageSupport == false;
                    case Utils.SupportType.Range:
                        return SupportLocks[1] == "N" || Utils.playerSave.Unlocked_RangeSupport == false;
                    case Utils.SupportType.XP:
                        return SupportLocks[2] == "N" || Utils.playerSave.Unlocked_XPSupport == false;
                    case Utils.SupportType.Gold:
                        return SupportLocks[3] == "N" || Utils.playerSave.Unlocked_GoldSupport == false;
                }
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Same pattern for mines: a slot of "N" or a missing save unlock locks the mine. An unset
        /// or short array, or an unlisted type, returns false.
        /// </summary>
        public bool IsMineLocked(Utils.MineType type)
        {
            try
            {
                switch (type)
                {
                    case Utils.MineType.Damage:
                        return MineLocks[0] == "N" || Utils.playerSave.Unlocked_DamageMine == false;
                    case Utils.MineType.Freeze:
                        return MineLocks[1] == "N" || Utils.playerSave.Unlocked_FreezeMine == false;
                    case Utils.MineType.Acid:
                        return MineLocks[2] == "N" || Utils.playerSave.Unlocked_AcidMine == false;
                    case Utils.MineType.Sticky:
                        return MineLocks[3] == "N" || Utils.playerSave.Unlocked_StickyMine == false;
                }
            }
            catch (System.Exception)
            {
            }

            return false;
        }
    }
}
