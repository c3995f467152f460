using UnityEngine;
using Dig.Common;

namespace Dig
{
    /// <summary>
    /// A tower built on a tile: its type, level, bonuses and whether it holds a power crystal.
    /// </summary>
    public class TowerScript : MonoBehaviour
    {
        public Utils.TowerType Type;
        public int Level;
        public double CurrentDamageBonus;
        public double StackingBonusPercentage;
        public bool hasPowerCrystal;
    }
}
