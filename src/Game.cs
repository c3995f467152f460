using UnityEngine;
using Dig.Common;

namespace Dig
{
    /// <summary>
    /// The in-game scene's controller, as far as the boss projectile calls it.
    /// </summary>
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Takes the tower off the tile and lowers its element's count as selling does, but pays no
        /// gold. With leavePowerOrb the orb goes back to the player's power crystals.
        /// </summary>
        public void DestoryTower(GroundTileScript target, bool leavePowerOrb)
        {
            TowerScript tower = target.Tower;
            target.Tower = null;
            Utils.gameState.SellTower(tower.Type, 0);

            if (leavePowerOrb)
            {
                Utils.gameState.PowerCrystals++;
            }

            Destroy(tower.gameObject);
        }
    }
}
