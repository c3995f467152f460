namespace Dig.Common
{
    /// <summary>
    /// The upgrades bought for one tower type. PlayerSave keeps one per Utils.TowerType; the
    /// element modifiers and the stacking upgrade sit on the basic tower of each element.
    /// </summary>
    public class TowerUpgrade
    {
        public double DamageModifier;
        public float RangeModifier;
        public double CostModifier;
        public bool Advanced;
        public bool Stacking;
        public bool Special1;
    }
}
