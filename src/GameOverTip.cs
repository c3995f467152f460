/*
 * Chooses and shows one tip on the game over screen. ShowTip asks GetNextTipType for a tip, which
 * reads and updates player save flags, a jeweller offer countdown and the history of shown tips.
 * ShowTip then records the choice in that history and sets the localized body, button label and
 * button name to match. Plain tips use TipBody, and tips with an action use TipAdBody plus
 * TipButton. ShowDiamondBonus swaps an ad tip for a diamond reward that Update grows into view.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
using Dig.Common;

namespace Dig
{
	public class GameOverTip: MonoBehaviour
	{
		/// <summary>
		/// Kinds of tip. None is used only as a placeholder when the tip history has fewer than two
		/// entries.
		/// </summary>
		public enum GameOverTipType
		{
			None,
			Star1,
			Star2,
			Star3,
			Jeweller,
			Survival,
			VideoAd,
			Diamonds
		}
		
		//Public peroperties
		public Localize TipBody;
		public Localize TipAdBody;
		public GameObject TipButton;
		public Localize TipButtonLabel;
		public GameObject VideoDiamondsParent;
		public TextMeshPro VideoDiamondsLabel;
		public TextMeshPro VideoDiamondsLabelOutline;
		public ParticleSystem Diamonds_PE;

		//Private properties
		private GameOverTipType currentTip;
		private float growCounter;
		private bool animateVideoDiamonds;

		//Unity Methods
		void Awake()
		{
			Utils.HasJewellerChanged += HandleHasJewellerChanged;
			// The bonus display stays hidden until ShowDiamondBonus is called.
			VideoDiamondsParent.SetActive(false);
		}

		void Start()
		{

		}
		
		void OnDestroy()
		{
			// Unsubscribes from the static event so that it keeps no handler for a destroyed
			// component.
			Utils.HasJewellerChanged -= HandleHasJewellerChanged;
		}

		void Update()
		{
			if (animateVideoDiamonds)
			{
				// Grows at 3 per second, so it reaches full size in about a third of a second and
				// is then set to exactly 1.
				growCounter += Time.deltaTime * 3f;
				if (growCounter >= 1f)
				{
					VideoDiamondsParent.transform.localScale = new Vector3(1f, 1f, 1f);
					animateVideoDiamonds = false;
				}
				else
				{
					VideoDiamondsParent.transform.localScale = new Vector3(growCounter, growCounter, 1f);
				}
			}
		}
		
		//Public Methods
		public void ShowDiamondBonus(int diamonds)
		{
			TipAdBody.gameObject.SetActive(false);
			TipButton.SetActive(false);
			
			VideoDiamondsParent.transform.localScale = new Vector3(0f, 0f, 1f);
			VideoDiamondsParent.SetActive(true);
			// Text is "+", the count, a space, and the translated diamonds term.
			VideoDiamondsLabel.text = "+" + diamonds.ToString() + " " + LocalizationManager.GetTermTranslation("Shop/Diamonds");
			VideoDiamondsLabelOutline.text = VideoDiamondsLabel.text;
			Diamonds_PE.gameObject.SetActive(true);
			Diamonds_PE.Play();
			
			growCounter = 0f;
			animateVideoDiamonds = true;
		}
		
		public void HideButton()
		{
			TipButton.SetActive(false);
		}
		
		public void ShowTip(int starRating, bool allowSurvivalTip)
		{
			currentTip = GetNextTipType(starRating, allowSurvivalTip);
			
			// The test override applies after GetNextTipType has run, so that method's changes to
			// save data still happen.
			if (Utils.TestMode && Utils.TestMode_ForceShowVideoAds) currentTip = GameOverTipType.VideoAd;
			
			// History grows by one per call. GetNextTipType reads its last two entries.
			Utils.LastGameOverTipsShown.Add(currentTip);
			// Reset after selection, because GetNextTipType has already read the value left over
			// from the previous round.
			Utils.WatchedLastVideoAd = false;
			
			switch (currentTip)
			{
				case GameOverTipType.Star1:
					ShowNormalTip("GameOverTip/Star1");
					Utils.playerSave.SeenStar1Tip = true;
					break;
				case GameOverTipType.Star2:
					ShowNormalTip("GameOverTip/Star2");
					Utils.playerSave.SeenStar2Tip = true;
					break;
				case GameOverTipType.Star3:
					ShowNormalTip("GameOverTip/Star3");
					Utils.playerSave.SeenStar3Tip = true;
					break;
				case GameOverTipType.Diamonds:
					ShowNormalTip("GameOverTip/Diamonds");
					break;
				case GameOverTipType.Jeweller:
					Utils.LogEvent("Game Over Tip - Jeweller Offered", true, true);
					ShowButtonTip("GameOverTip/Jeweller", "Tip_Jeweller", "GameOverTip/Jeweller_Button");
					break;
				case GameOverTipType.Survival:
					Utils.LogEvent("Game Over Tip - Survival Offered", true, true);
					ShowButtonTip("GameOverTip/Survival", "Tip_Survival", "GameOverTip/Survival_Button");
					break;
				case GameOverTipType.VideoAd:
					Utils.gameState.OfferingVideoAd = true;
					if (Utils.playerData.VideoAdWatchedFor100) 
					{
						ShowButtonTip("GameOverTip/VideoAd", "Tip_VideoAd", "GameOverTip/VideoAd_Button");
					}
					else 
					{
						ShowButtonTip("GameOverTip/VideoAd_50", "Tip_VideoAd", "GameOverTip/VideoAd_Button");
					}
					break;
			}
		}

		private GameOverTipType GetNextTipType(int starRating, bool allowSurvivalTip)
		{
			// Star tips come first. For ratings 0 to 2, the next star's tip is shown until both it
			// and a diamond have been seen; at rating 3, only an unseen diamond triggers Star3.
			if (starRating == 0)
			{
				if (!Utils.playerSave.SeenStar1Tip || !Utils.playerSave.SeenDiamond) return GameOverTipType.Star1;
			}
			if (starRating == 1)
			{
				if (!Utils.playerSave.SeenStar2Tip || !Utils.playerSave.SeenDiamond) return GameOverTipType.Star2;
			}
			if (starRating == 2)
			{
				if (!Utils.playerSave.SeenStar3Tip || !Utils.playerSave.SeenDiamond) return GameOverTipType.Star3;
			}
			if (starRating == 3)
			{
				if (!Utils.playerSave.SeenDiamond) return GameOverTipType.Star3;
			}
			if (!Utils.HasJeweller && !Utils.BetaMode)
			{
				// The countdown spaces jeweller offers further apart each time. Starting from wait
				// time 0 and counter 0, the offer is shown and both become 1; the next call only
				// decrements the counter to 0; the call after that shows the offer and sets both
				// to 2, then two calls pass without it, and so on. Calls that return a star tip do
				// not touch the countdown.
				if (Utils.playerSave.JewellerAdWaitTimeCounter <= 0)
				{
					Utils.playerSave.JewellerAdWaitTime++;
					Utils.playerSave.JewellerAdWaitTimeCounter = Utils.playerSave.JewellerAdWaitTime;

					return GameOverTipType.Jeweller;
				}
				else
				{
					Utils.playerSave.JewellerAdWaitTimeCounter--;
				}
			}
			
			//Video Ad
			GameOverTipType lastShown = (Utils.LastGameOverTipsShown.Count >= 1) ? Utils.LastGameOverTipsShown[Utils.LastGameOverTipsShown.Count - 1] : GameOverTipType.None;
			GameOverTipType previousShown = (Utils.LastGameOverTipsShown.Count >= 2) ? Utils.LastGameOverTipsShown[Utils.LastGameOverTipsShown.Count - 2] : GameOverTipType.None;
			// A video ad needs ads enabled, at least 45 seconds since the last one finished, and a
			// rewarded video loaded.
			if (Utils.playerData.OfferVideoAds 
				&& (Time.realtimeSinceStartup >= Utils.TimeLastVideoAdFinished + 45f) 
				&& Utils.adManager.IsRewardedVideoReady())
			{
				//Never show video ad 3 times in a row.
				if (lastShown != GameOverTipType.VideoAd || previousShown != GameOverTipType.VideoAd ||
					(lastShown == GameOverTipType.VideoAd && Utils.WatchedLastVideoAd))
				{
					// Reached unless both of the last two tips were video ads and the last one was
					// not watched; a watched ad lets a third one in a row through.
					return GameOverTipType.VideoAd;
				}
			}
			
			// Fallbacks in order: the survival tip when allowed and unlocked, then Star3 in beta
			// mode, otherwise the diamonds tip.
			if (allowSurvivalTip && Utils.playerSave.Unlocked_Survival) 
			{
				return GameOverTipType.Survival;
			}
			
			if (Utils.BetaMode) 
			{
				return GameOverTipType.Star3;
			}
			
			return GameOverTipType.Diamonds;
		}

		private void ShowNormalTip(string localiseKey)
		{
			// The offset is added to the current position rather than set, so each call moves the
			// tip another 14 units down.
			transform.localPosition += new Vector3(0, -14, 0);
			TipBody.gameObject.SetActive(true);
			TipAdBody.gameObject.SetActive (false);
			TipButton.gameObject.SetActive(false);
			TipBody.SetTerm(localiseKey);
		}
		
		private void ShowButtonTip(string localiseKey, string buttonName, string buttonLocaliseKey)
		{
			TipBody.gameObject.SetActive (false);
			TipAdBody.gameObject.SetActive (true);
			TipButton.gameObject.SetActive(true);
			TipAdBody.SetTerm(localiseKey);
			TipButtonLabel.SetTerm(buttonLocaliseKey);
			// Sets the button's GameObject name to an identifier for the tip kind; both video ad
			// variants use the same name.
			TipButton.name = buttonName;
		}
		
		private void HandleHasJewellerChanged(object sender, System.EventArgs e)
		{
			// Hides the button only when the jeweller offer is the tip currently on screen.
			if (Utils.HasJeweller && currentTip == GameOverTipType.Jeweller)
			{
				TipButton.SetActive(false);
			}
		}
	}
}
