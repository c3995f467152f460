/*
 * Plays an end-of-game sequence from Update after StartAnimation is called. A black background
 * fades in, then two text labels fade in one after the other with pauses between them. The credits
 * then fade in while the background drops to half opacity, and the credits parent starts scrolling
 * as the Credits music begins. The flags work as a state machine: each stage clears its own flag
 * and sets the next, and waitTimer pauses between stages. Once the scroll passes a height
 * threshold, the credits and background fade out and the continue button appears; Hide raises the
 * events and deactivates the object.
 */
using UnityEngine;
using TMPro;
using Dig.Common;

namespace Dig
{
	public class GameCompleteScript: MonoBehaviour 
	{
		//Unity Properties
		[SerializeField]
		private tk2dSlicedSprite Background;
		[SerializeField]
		private tk2dButton BackgroundButton;
		[SerializeField]
		private tk2dButton ContinueButton;
		[SerializeField]
		private I2.Loc.Localize ContinueButtonLabel;
		[SerializeField]
		private tk2dCameraAnchor ContinueButtonAnchor;
		[SerializeField]
		private GameObject TextScrollParent;
		[SerializeField]
		private TextMeshPro FadeText1Label;
		[SerializeField]
		private TextMeshPro FadeText2Label;
		[SerializeField]
		private TextMeshPro[] CreditsLabels;

		//Private Members
		private bool fadeText1 = false;
		private bool fadeText2 = false;
		private bool fadeCredits = false;
		private bool fadeInFull = false;
		private bool fadeOutFull = false;
		private bool fadeOutHalf = false;
		private bool textScroll = false;
		/// <summary>
		/// While this is positive, every fade stage is paused, but the text scroll below still
		/// advances.
		/// </summary>
		private float waitTimer = 0f;
		private float fadeCounter = 0f;
		private float textCounter1 = 0f;
		private float textCounter2 = 0f;
		private float textCounter3 = 0f;
		private float textScrollCounter = 0f;
		private float textScrollTime = 0f;
		private float textStartY = 0f;
		/// <summary>
		/// Target local y for the scroll; textScrollCounter lerps the parent from textStartY to
		/// this value over textScrollTime seconds.
		/// </summary>
		private float textEndY = 1880f;
		/// <summary>
		/// Set once StartingScroll has been raised with false, so that Hide does not raise it a
		/// second time.
		/// </summary>
		private bool StartingScrollEventFired = false;
		
		//Events
		public delegate void StartingScrollEventHandler(bool skipped);
		public event StartingScrollEventHandler StartingScroll;
		public delegate void FinishedEventHandler();
		public event FinishedEventHandler Finished;
		
		//Unity Methods
		void Awake() 
		{
			BackgroundButton.ButtonPressedEvent += BackgroundButton_ButtonPressedEvent;
			ContinueButton.ButtonPressedEvent += ContinueButton_ButtonPressedEvent;
		}
		
		// Use this for initialization
		void Start() 
		{
			ContinueButton.gameObject.SetActive(false);
			ContinueButtonLabel.SetTerm("Label/Skip");
			
			//Set alpha for elements to start fully transparent
			Background.color = new Color(0f, 0f, 0f, 0f);
			FadeText1Label.color = new Color(1f, 1f, 1f, 0f);
			FadeText2Label.color = new Color(1f, 1f, 1f, 0f);
			SetCreditLabelsColour(new Color(1f, 1f, 1f, 0f));
		}
		
		// Update is called once per frame
		void Update() 
		{
			if (waitTimer > 0f)
			{
				waitTimer -= Time.deltaTime;
			}
			else if (fadeInFull)
			{
				// At 0.3 per second, each stage takes about 3.3 seconds to go from 0 to 1, and
				// every stage uses the same rate.
				fadeCounter += Time.deltaTime * 0.3f;
				if (fadeCounter >= 1f)
				{
					fadeCounter = 1f;
					fadeInFull = false;
					fadeText1 = true;
				}
				Background.color = new Color(0f, 0f, 0f, fadeCounter);
			}
			else if (fadeText1)
			{
				textCounter1 += Time.deltaTime * 0.3f;
				if (textCounter1 >= 1f)
				{
					textCounter1 = 1f;
					fadeText1 = false;
					fadeText2 = true;
					waitTimer = 0.5f;
				}
				FadeText1Label.color = new Color(1f, 1f, 1f, textCounter1);
			}
			else if (fadeText2)
			{
				textCounter2 += Time.deltaTime * 0.3f;
				if (textCounter2 >= 1f)
				{
					fadeText2 = false;
					fadeCredits = true;
					textCounter2 = 1f;
					waitTimer = 4f;
				}
				FadeText2Label.color = new Color(1f, 1f, 1f, textCounter2);
			}
			else if (fadeCredits)
			{
				// textCounter3 is still zero only on the first frame of this stage, so the scroll,
				// the music and the event start exactly once.
				if (textCounter3 == 0f)
				{
					textScroll = true;
					
					Utils.gameAudioManager.PlayMusic(GameAudioManager.MusicTrack.Credits);
					
					//Trigger the starting scroll event
					if (StartingScroll != null)
					{
						StartingScrollEventFired = true;
						StartingScroll(false);
					}
				}
				textCounter3 += Time.deltaTime * 0.3f;
				if (textCounter3 >= 1f)
				{
					fadeCredits = false;
					textCounter3 = 1f;
				}
				SetCreditLabelsColour(new Color(1f, 1f, 1f, textCounter3));
				// Background alpha falls from 1 to 0.5 as the credits appear; for example,
				// textCounter3 = 0.4 gives 0.8.
				Background.color = new Color(0f, 0f, 0f, 1f - textCounter3 * 0.5f);
			}
			else if (fadeOutFull)
			{
				// This branch runs only after the credits stage is over. fadeCounter was set to 1
				// at the scroll threshold and counts down to 0, and the background follows at half
				// that value, continuing from the 0.5 the credits stage left.
				fadeCounter -= Time.deltaTime * 0.3f;
				if (fadeCounter <= 0f)
				{
					fadeOutFull = false;
					textScroll = false;
					fadeCounter = 0f;
					
					// The scroll keeps running until this point, so the credits are still moving
					// while they fade.
					TextScrollParent.SetActive(false);
				}
				SetCreditLabelsColour(new Color(1f, 1f, 1f, fadeCounter));
				Background.color = new Color(0f, 0f, 0f, fadeCounter * 0.5f);
			}
			
			//Text scroll
			if (textScroll)
			{
				// The counter grows by 1 per textScrollTime seconds; Mathf.Lerp clamps it, so once
				// it passes 1 the parent stays at textEndY.
				textScrollCounter += Time.deltaTime / textScrollTime;
				TextScrollParent.transform.localPosition = new Vector3(0f, Mathf.Lerp(textStartY, textEndY, textScrollCounter), TextScrollParent.transform.localPosition.z);
				if (!fadeOutFull)
				{
					// With textStartY 0 and textEndY 1880, this is reached at a counter of about
					// 0.88, i.e. after about 88% of scrollTime.
					if (TextScrollParent.transform.localPosition.y >= 1650f)
					{
						fadeOutFull = true;
						fadeCounter = 1f;
						
						// The button set to Skip in Start now reads Continue.
						ContinueButton.gameObject.SetActive(true);
						ContinueButtonLabel.SetTerm("Label/Continue");
						ContinueButton.GetComponent<tk2dSlicedSprite>().color = Color.white;
						
						Utils.gameAudioManager.FadeOutMusic(0.25f);
					}
				}
			}
		}

		//Public Methods
		public void StartAnimation(float scrollTime, Camera camera)
		{
			ContinueButtonAnchor.AnchorCamera = camera;
			// Raises the button by the banner height when ads are shown.
			ContinueButtonAnchor.AnchorOffsetPixels = new Vector2(0f, Utils.ShowAds ? AdManager.BannerAdHeight : 0f);
			textScrollTime = scrollTime;
			fadeInFull = true;
			
			Utils.gameAudioManager.FadeOutMusic(0.33f);
		}
		
		/// <summary>
		/// Returns true when the screen is active and has used the back press: the first press
		/// reveals the button, and a later press closes the screen.
		/// </summary>
		public bool HandleBackButton()
		{
			if (gameObject.activeSelf)
			{
				//If we haven't already shown the continue button...
				if (!ContinueButton.gameObject.activeSelf) 
				{
					ContinueButton.gameObject.SetActive(true);
				}
				else
				{
					Hide();
				}
				return true;
			}
			return false;
		}
		
		//Private Methods
		private void ContinueButton_ButtonPressedEvent(tk2dButton source)
		{
			Hide();
		}

		/// <summary>
		/// A tap on the background only reveals the continue button, which still reads Skip before
		/// the threshold, and does not close the screen.
		/// </summary>
		private void BackgroundButton_ButtonPressedEvent(tk2dButton source)
		{
			if (!ContinueButton.gameObject.activeSelf) 
			{
				ContinueButton.gameObject.SetActive(true);
			}
		}

		private void SetCreditLabelsColour(Color newColor)
		{
			for (int i = 0; i < CreditsLabels.Length; i++) 
			{
				CreditsLabels[i].color = newColor;
			}
		}

		/// <summary>
		/// StartingScroll with true tells listeners the credits were skipped before they began;
		/// Finished is raised before the object is deactivated.
		/// </summary>
		private void Hide()
		{
			//If the scroll event hasn't already happened, trigger it
			if (!StartingScrollEventFired && StartingScroll != null)
			{
				StartingScroll(true);
			}
			if (Finished != null) 
			{
				Finished();
			}
			gameObject.SetActive(false);
		}
	}
}
