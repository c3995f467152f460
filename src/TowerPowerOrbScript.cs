/*
 * Pulses the glow sprite on a tower base's power orb, and swaps the base sprites and orb position
 * between a large and a small layout. Update fades the pulse sprite's alpha on a timer that
 * follows the game speed and freezes while the game is paused.
 */
using Dig.Common;
using UnityEngine;

namespace Dig
{
	public class TowerPowerOrbScript : MonoBehaviour
	{
		public tk2dSprite BaseExtension;

		public tk2dSprite BaseCover;

		public GameObject PowerOrb;

		public tk2dSprite BasePowerOrbPulse;

		private Color pulseColor;

		private float pulseCounter;

		private bool pulseDirection;

		private void Start()
		{
			this.pulseCounter = 1f;
			this.pulseColor = new Color(1f, 1f, 1f, 1f);
		}

		private void Update()
		{
			if (Utils.gameState.Paused)
			{
				return;
			}
			// At SpeedModifier 1 the counter falls from 1 to 0 in two seconds, then resets and
			// flips direction. The Hermite fade therefore reverses every two seconds.
			this.pulseCounter -= Time.deltaTime * Utils.gameState.SpeedModifier / 2f;
			if (this.pulseCounter <= 0f)
			{
				this.pulseCounter = 1f;
				this.pulseDirection = !this.pulseDirection;
			}
			if (this.pulseDirection)
			{
				this.pulseColor.a = Mathfx.Hermite(0f, 1f, this.pulseCounter);
			}
			else
			{
				this.pulseColor.a = Mathfx.Hermite(1f, 0f, this.pulseCounter);
			}
			this.BasePowerOrbPulse.color = this.pulseColor;
		}

		public void PositionPowerOrb(bool positionForLarge)
		{
			if (positionForLarge)
			{
				this.BaseExtension.SetSprite("Towers_Base-PowerOrb-Large-Bottom");
				this.BaseCover.SetSprite("Towers_Base-PowerOrb-Large-Top");
				// Only x and y move; z is copied from the orb's current position.
				this.PowerOrb.transform.localPosition = new Vector3(23f, 24f, this.PowerOrb.transform.localPosition.z);
				this.BasePowerOrbPulse.SetSprite("Towers_Base-Large-PowerOrb");
			}
			else
			{
				this.BaseExtension.SetSprite("Towers_Base-PowerOrb-Small-Bottom");
				this.BaseCover.SetSprite("Towers_Base-PowerOrb-Small-Top");
				this.PowerOrb.transform.localPosition = new Vector3(19f, 20f, this.PowerOrb.transform.localPosition.z);
				this.BasePowerOrbPulse.SetSprite("Towers_Base-Small-PowerOrb");
			}
		}
	}
}
