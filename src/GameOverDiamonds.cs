/*
 * Shows a diamond reward. PlayDiamondAnimation, run as a coroutine, writes the count into both
 * labels, waits, then starts the particle effect and sound. It also starts a timed animation in
 * Update that grows two objects to full size, holds them, and fades out the collected label.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using Dig.Common;

namespace Dig
{
	public class GameOverDiamonds: MonoBehaviour
	{
		//Unity Properties
		[SerializeField]
		private Transform Grow1;
		[SerializeField]
		private Transform Grow2;
		[SerializeField]
		private TextMeshPro DiamondsLabel;
		[SerializeField]
		private TextMeshPro DiamondsLabelOutline;
		[SerializeField]
		private TextMeshPro DiamondsCollectedLabel;
		[SerializeField]
		private TextMeshPro DiamondsCollectedLabelOutline;
		[SerializeField]
		private ParticleSystem DiamondEffect;

		//Private Members
		private bool animate = false;
		private float animateCounter = 0f;

		//Unity Methods
		// Use this for initialization
		void Start()
		{
			Grow1.transform.localScale = Vector3.zero;
			Grow2.transform.localScale = Vector3.zero;
		}

		// Update is called once per frame
		void Update()
		{
			if (animate)
			{
				float previousCounter = animateCounter;
				// The rate is 2 per second until the counter reaches 1, so the grow takes half a
				// second; after that it is 1 per second for the hold and fade.
				animateCounter += Time.deltaTime * (animateCounter < 1f ? 2f : 1f);
				if (previousCounter < 1f)
				{
					Grow1.transform.localScale = new Vector3(animateCounter, animateCounter, 1f);
					Grow2.transform.localScale = new Vector3(animateCounter, animateCounter, 1f);
					// Snaps the scale to exactly 1 on the frame where the counter overshoots.
					if (animateCounter >= 1f)
					{
						Grow1.transform.localScale = new Vector3(1f, 1f, 1f);
						Grow2.transform.localScale = new Vector3(1f, 1f, 1f);
					}
				}
				else if (animateCounter >= 3.5f)
				{
					// Nothing changes between 1 and 3.5, which gives a 2.5 second hold; here alpha
					// falls from 1 to 0, so a counter of 3.9 gives 0.6.
					if (animateCounter < 4.5f)
					{
						DiamondsCollectedLabel.color = new Color(1f, 1f, 1f, 4.5f - animateCounter);
						DiamondsCollectedLabelOutline.color = new Color(DiamondsCollectedLabelOutline.color.r, DiamondsCollectedLabelOutline.color.g, DiamondsCollectedLabelOutline.color.b, 4.5f - animateCounter);
					}
					else
					{
						// The label is deactivated and the animation stops until the coroutine
						// runs again.
						DiamondsCollectedLabel.gameObject.SetActive(false);
						animate = false;
					}
				}
			}
		}

		//Public Methods
		public IEnumerator PlayDiamondAnimation(float waitTime, int diamonds)
		{
			DiamondsLabel.text = diamonds.ToString();
			DiamondsLabelOutline.text = DiamondsLabel.text;
			
			yield return new WaitForSeconds(waitTime);
			
			// Resetting here lets the animation be replayed.
			animateCounter = 0f;
			animate = true;
			DiamondEffect.gameObject.SetActive(true);
			DiamondEffect.Play();
			
			Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.GetDiamonds);
		}
	}
}
