/*
 * Plays the title intro: once Animate(true) starts it, each frame Update advances three timed
 * fades at once, fading out the splash background and splash screen and fading in the logo, play
 * button and icons. Each fade has a wait counter and a percent that falls from 1 toward 0; when
 * all three percents reach zero, animate is cleared, TitleFinishedAnimating is set and
 * TitleFinishedAnimation is raised. Animate(false) skips the sequence and marks it finished at
 * once.
 */
using System;
using Dig;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dig.Common;

namespace Dig
{
	public class TitleScreen : MonoBehaviour
	{
		// Public Fields
		public tk2dSprite SplashSprite;
		public tk2dSlicedSprite SplashSpriteTop;
		public tk2dSlicedSprite SplashSpriteBottom;
		public tk2dSprite CopyrightSprite;
		public tk2dSlicedSprite SplashBackgroundSprite;
		public tk2dSprite Logo;
		public tk2dSlicedSprite PlayButton;
		public TextMeshPro PlayButtonLabel;
		public tk2dSprite InfoSprite;
		public tk2dSprite SettingsSprite;
		public tk2dSprite FacebookSprite;
		public tk2dSprite TwitterSprite;
		public tk2dSprite NewsSprite;
		public TextMeshPro BetaLabel;
		public TextMeshPro BetaLabelOutline;
		/// <summary>
		/// False while the intro runs; true after it ends or when Animate(false) skips it.
		/// </summary>
		public bool TitleFinishedAnimating = false;

		//--------------------------------------------------
		// Custom Events
		//--------------------------------------------------

		public event EventHandler TitleFinishedAnimation;

		//--------------------------------------------------
		// Public Properties
		//--------------------------------------------------

		public bool Animating
		{
			get { return animate; }
		}

		//--------------------------------------------------
		// Private Fields
		//--------------------------------------------------

		private bool animate = false;
		/// <summary>
		/// Waits are seconds of scaled time counted from Animate(true); because the fades run side
		/// by side, the background starts at 0.5 s, the splash at 3 s and the title at 3.5 s.
		/// </summary>
		private float splashBackgroundFadeWaitCounter = 0.5f;
		/// <summary>
		/// Percents start at 1 and drop below zero before a fade counts as done.
		/// </summary>
		private float splashBackgroundFadePercent = 1.0f;
		private float splashFadeWaitCounter = 3.0f;
		private float splashFadePercent = 1.0f;
		private float titleFadeWaitCounter = 3.5f;
		private float titleFadePercent = 1.0f;

		//--------------------------------------------------
		// MonoBehaviour Methods
		//--------------------------------------------------

		private void Start()
		{
			// position window to centre
			gameObject.transform.localPosition = new Vector3(0, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
		}

		private void Update()
		{
			if (animate)
			{
				// splash background screen wait
				if (splashBackgroundFadeWaitCounter >= 0.0f)
				{
					splashBackgroundFadeWaitCounter -= Time.deltaTime;
				}
				else if (splashBackgroundFadePercent >= 0.0f)
				{
					// Drops by one over 1.5 s, so the background is gone at about 2 s.
					splashBackgroundFadePercent -= Time.deltaTime / 1.5f;
					SplashBackgroundSprite.color = new Color(1f, 1f, 1f, splashBackgroundFadePercent);
				}

				// splash screen delay / fade
				if (splashFadeWaitCounter >= 0.0f)
				{
					// The splash fade lasts 1 s, so it ends at about 4 s.
					splashFadeWaitCounter -= Time.deltaTime;
				}
				else if (splashFadePercent >= 0.0f)
				{
					// splash screen faded out
					splashFadePercent -= Time.deltaTime / 1.0f;
					// Once the percent falls to zero only SplashSprite is deactivated; the other
					// splash parts keep the alpha they last got.
					if (splashFadePercent <= 0.0f)
					{
						SplashSprite.gameObject.SetActive(false);
					}
					else
					{
						CopyrightSprite.color = new Color(1f, 1f, 1f, splashFadePercent - 0.1f);
						SplashSprite.color = new Color(1f, 1f, 1f, splashFadePercent);
						SplashSpriteTop.color = new Color(1f, 1f, 1f, splashFadePercent);
						SplashSpriteBottom.color = new Color(1f, 1f, 1f, splashFadePercent);
					}
				}
				
				// title fade
				if (titleFadeWaitCounter > 0.0f)
				{
					titleFadeWaitCounter -= Time.deltaTime;
				}
				else if (titleFadePercent >= 0.0f)
				{
					// fade title in
					titleFadePercent -= Time.deltaTime / (titleFadePercent > 0.5f ? 3.0f : titleFadePercent > 0.25f ? 1.5f : 1.0f);
					Logo.color = new Color(1f, 1f, 1f, 1f - titleFadePercent);
					PlayButton.color = new Color(1f, 1f, 1f, 1f - titleFadePercent);
					PlayButtonLabel.color = new Color(PlayButtonLabel.color.r, PlayButtonLabel.color.g, PlayButtonLabel.color.b, 1f - titleFadePercent);
					InfoSprite.color = new Color(1f, 1f, 1f, 1f - titleFadePercent);
					SettingsSprite.color = new Color(1f, 1f, 1f, 1f - titleFadePercent);
					FacebookSprite.color = new Color(1f, 1f, 1f, 1f - titleFadePercent);
					TwitterSprite.color = new Color(1f, 1f, 1f, 1f - titleFadePercent);
					NewsSprite.color = new Color(1f, 1f, 1f, 1f - titleFadePercent);
					BetaLabel.color = new Color(BetaLabel.color.r, BetaLabel.color.g, BetaLabel.color.b, 1f - titleFadePercent);
					BetaLabelOutline.color = new Color(BetaLabelOutline.color.r, BetaLabelOutline.color.g, BetaLabelOutline.color.b, 1f - titleFadePercent);

					// turn on gameobjects as we begin to see them
					if (!PlayButton.gameObject.activeSelf)
					{
						// The first fade frame activates the hidden elements, using PlayButton's
						// active state as the flag; BetaLabel appears only in beta mode.
						Logo.gameObject.SetActive(true);
						PlayButton.gameObject.SetActive(true);
						InfoSprite.gameObject.SetActive(true);
						SettingsSprite.gameObject.SetActive(true);
						FacebookSprite.gameObject.SetActive(true);
						TwitterSprite.gameObject.SetActive(true);
						NewsSprite.gameObject.SetActive(true);
						BetaLabel.gameObject.SetActive(Utils.BetaMode);
						BetaLabelOutline.gameObject.SetActive(true);
					}
				}

				// are we complete?
				if ((titleFadePercent <= 0.0f) && (splashFadePercent <= 0.0f) && (splashBackgroundFadePercent <= 0.0f))
				{
					// complete
					animate = false;
					TitleFinishedAnimating = true;
					// Raised once per run, with a null sender and null arguments.
					if (TitleFinishedAnimation != null)
						TitleFinishedAnimation(null, null);	
				}
			}
		}

		//-----------------------------------------------
		// Public Methods
		//-----------------------------------------------

		public void Animate(bool animateTitle)
		{
			// With true, every title element is made transparent and inactive so Update can fade
			// it in, and the run is started.
			if (animateTitle)
			{
				// set while transparent
				Logo.color = new Color(1f, 1f, 1f, 0f);
				PlayButton.color = new Color(1f, 1f, 1f, 0f);
				PlayButtonLabel.color = new Color(PlayButtonLabel.color.r, PlayButtonLabel.color.g, PlayButtonLabel.color.b, 0f);
				InfoSprite.color = new Color(1f, 1f, 1f, 0f);
				SettingsSprite.color = new Color(1f, 1f, 1f, 0f);
				FacebookSprite.color = new Color(1f, 1f, 1f, 0f);
				TwitterSprite.color = new Color(1f, 1f, 1f, 0f);
				NewsSprite.color = new Color(1f, 1f, 1f, 0f);
				BetaLabel.color = new Color(BetaLabel.color.r, BetaLabel.color.g, BetaLabel.color.b, 0f);
				BetaLabelOutline.color = new Color(BetaLabelOutline.color.r, BetaLabelOutline.color.g, BetaLabelOutline.color.b, 0f);

				// hide
				Logo.gameObject.SetActive(false);
				PlayButton.gameObject.SetActive(false);
				InfoSprite.gameObject.SetActive(false);
				SettingsSprite.gameObject.SetActive(false);
				FacebookSprite.gameObject.SetActive(false);
				TwitterSprite.gameObject.SetActive(false);
				NewsSprite.gameObject.SetActive(false);
				BetaLabel.gameObject.SetActive(false);
				BetaLabelOutline.gameObject.SetActive(false);

				// start
				animate = true;
				TitleFinishedAnimating = false;
			}
			else
			{
				// don't bother with delay or fading, just hide
				SplashSprite.gameObject.SetActive(false);
				// This path flags the title as finished but does not raise TitleFinishedAnimation.
				TitleFinishedAnimating = true;
				BetaLabel.gameObject.SetActive(Utils.BetaMode);
			}
		}
	}
}
