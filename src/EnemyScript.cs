using UnityEngine;

namespace Dig
{
    /// <summary>
    /// An enemy on the field: its hit points and how long it stays frozen or stunned. It is no
    /// longer active once its hit points are gone.
    /// </summary>
    public class EnemyScript : MonoBehaviour
    {
        public double HitPoints;
        public float FrozenTimer;
        public float StunnedTimer;

        public Vector2 Position_World2D
        {
            get { return transform.position; }
        }

        private void Update()
        {
            FrozenTimer = Mathf.Max(0f, FrozenTimer - Time.deltaTime);
            StunnedTimer = Mathf.Max(0f, StunnedTimer - Time.deltaTime);
        }

        public bool IsActive()
        {
            return HitPoints > 0;
        }

        public void Stun(float duration)
        {
            StunnedTimer = Mathf.Max(StunnedTimer, duration);
        }

        /// <summary>
        /// Returns true only for the hit that kills. A freeze takes on an enemy that is not frozen
        /// yet; ForceFreeze makes it take on a frozen one too.
        /// </summary>
        public bool Hit(ProjectileData pd)
        {
            if (!IsActive())
            {
                return false;
            }

            HitPoints -= pd.Damage;

            if (pd.FreezeDuration > 0 && (FrozenTimer <= 0 || pd.ForceFreeze))
            {
                FrozenTimer = pd.FreezeDuration;
            }

            return !IsActive();
        }
    }
}
