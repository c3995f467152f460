namespace Dig
{
    /// <summary>
    /// What a projectile does to an enemy it hits: damage, an optional freeze and the force of its
    /// explosion.
    /// </summary>
    public class ProjectileData
    {
        public double Damage;
        public ExplosionForce ExplosionForce;
        public float FreezeDuration;
        public bool ForceFreeze;

        public ProjectileData(double damage)
        {
            Damage = damage;
        }
    }
}
