using UnityEngine;

namespace Dig
{
    /// <summary>
    /// One tile of the ground: its column, which of its sides are dug open and the tower built on
    /// it.
    /// </summary>
    public class GroundTileScript : MonoBehaviour
    {
        public int X;
        public bool DugNorth;
        public bool DugEast;
        public bool DugSouth;
        public bool DugWest;
        public TowerScript Tower;
    }
}
