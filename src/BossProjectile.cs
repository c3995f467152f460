/*
 * Flies a single projectile in a straight line onto a ground tile and then has the Game destroy
 * the tower there. Activate fixes the target, the start point and the sprite. Update moves the
 * projectile over one unit of speed-scaled time, then on arrival calls DestoryTower once and
 * removes itself.
 */
using UnityEngine;
using Dig.Common;

namespace Dig
{
    public class BossProjectile : MonoBehaviour
    {
        public tk2dSprite ProjectileSprite;
        public ParticleSystem Effect1;
        public ParticleSystem Effect2;
        GroundTileScript Target;
        Vector3 StartLocation;
        Vector3 EndLocation;
        bool LeavePowerOrb;
        float counter;
        Game Callback;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Scaled by SpeedModifier, so the flight lasts 1/SpeedModifier seconds of game time.
            counter += Time.deltaTime * Utils.gameState.SpeedModifier;

            if (counter < 1)
            {
                transform.localPosition = Vector3.Lerp(StartLocation, EndLocation, counter);
            }
            else
            {
                transform.localPosition = EndLocation;

                Callback.DestoryTower(Target, LeavePowerOrb);

                Effect1.Stop();
                Effect2.Stop();
                ProjectileSprite.color = new Color(1f, 1f, 1f, 0f);
                // Particles are stopped and the sprite made transparent, and the object lives
                // another 0.5 s. Removing this component at once stops Update, so the callback
                // fires only once.
                Destroy(gameObject, 0.5f);
                Destroy(this);
            }
        }

        public void Activate(GroundTileScript target, Transform parent, Game game, bool leavePowerOrb)
        {
            Target = target;
            LeavePowerOrb = leavePowerOrb;
            Callback = game;

            EndLocation = target.transform.localPosition;

            // Targets at or left of x = 0 are approached from the upper right, others from the
            // upper left with the sprite turned 90 degrees. Example: a target at (-100, 200, 0)
            // gives a start of (550, 850, -1).
            if(target.transform.localPosition.x <= 0)
            {
                StartLocation = target.transform.localPosition + new Vector3(650, 650, -1);
                ProjectileSprite.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                StartLocation = target.transform.localPosition + new Vector3(-650, 650, -1);
                ProjectileSprite.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
            }           

            transform.parent = parent;
            transform.localPosition = StartLocation;
            ProjectileSprite.SetSprite(LeavePowerOrb == true ? "Effects_Boss_Destroyer_Powerorb" : "Effects_Boss_Destroyer_Projectile");
            counter = 0f;
            gameObject.SetActive(true);
        }
    }
}
