using UnityEngine;

namespace Dig
{
    /// <summary>
    /// The push of a blast: where it starts, how far it reaches and how strong it is.
    /// </summary>
    public class ExplosionForce
    {
        public Vector2 Origin;
        public float Radius;
        public float Force;

        public ExplosionForce(Vector2 origin, float radius, float force)
        {
            Origin = origin;
            Radius = radius;
            Force = force;
        }
    }
}
