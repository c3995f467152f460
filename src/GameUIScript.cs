/*
 * Drives the in-game heads-up display: a resource bar with gold and crystal counts, a map icon and
 * relic icons, plus pause and speed buttons whose sprites follow the shared game state.
 * SetupResourcesBar and SetupRelicUI size and skin the bar for the current mode. UpdateLabels
 * refreshes the bar's contents from Utils.gameState, and ShowResourceBar can slide the bar down
 * over one second in Update. Start draws the speed button and moves the bar to its hidden
 * position, where it stays until ShowResourceBar is called.
 */
using UnityEngine;
using Dig;
using TMPro;
using Dig.Common;

namespace Dig
{
	public class GameUIScript: MonoBehaviour 
	{
		//Unity Properties
		public TextMeshPro GoldLabel;
		public TextMeshPro GoldLabelOutline;
		public TextMeshPro CrystalLabel;
		public TextMeshPro CrystalLabelOutline;
		public tk2dSlicedSprite Background;
		public tk2dSprite Background_Right;
		public tk2dSprite Background_Map;
		public tk2dSprite Map;
		public tk2dSprite Background_Relic;
		public tk2dSprite Relic1;
		public tk2dSprite Relic2;
		public tk2dSprite Relic3;
		public tk2dSprite Relic4;
		public tk2dSprite GameMenu_PauseButton;
		public tk2dSprite GameMenu_SpeedButton;
		public GameObject ResourcesBackground;
		public GameObject MenuButtonsParent;
		public ParticleSystem GetMapEffect;
		public ParticleSystem GetRelicEffect;

		//Private Members
		private bool animating = false;
		private float animationCounter = 0f;
		/// <summary>
		/// The bar moves between these two local positions, which are 250 units apart on y and
		/// share x = -170.
		/// </summary>
		private Vector3 hidePosition = new Vector3(-170f, 250f, 0);
		private Vector3 showPosition = new Vector3(-170f, 0f, 0);
		
		//Unity Methods
		void Awake()
		{
		}

		// Use this for initialization
		void Start()
		{
			UpdateSpeedButtonSprite();
			HideResourceBar();
		}
		
		// Update is called once per frame
		void Update()
		{
			if (animating)
			{
				// A one-second slide with Hermite easing; the last frame snaps exactly to
				// showPosition.
				animationCounter += Time.deltaTime;
				if (animationCounter < 1f)
				{
					ResourcesBackground.transform.localPosition = Mathfx.Vector3Hermite(hidePosition, showPosition, animationCounter);
				}
				else
				{
					ResourcesBackground.transform.localPosition = showPosition;
					animating = false;
				}
			}
		}
		
		//Public Methods
		public void ShowResourceBar(bool animate)
		{
			// An animated call restarts from hidePosition, even in the middle of a slide;
			// otherwise the bar jumps straight into place.
			if (animate)
			{
				ResourcesBackground.transform.localPosition = hidePosition;
				animationCounter = 0f;
				animating = true;
			}
			else
			{
				ResourcesBackground.transform.localPosition = showPosition;
			}
		}

		public void HideResourceBar()
		{
			// Only moves the bar; HideAllUI deactivates it instead.
			ResourcesBackground.transform.localPosition = hidePosition;
		}

		public void SetupResourcesBar()
		{
			// Widths are 239 in survival (no map or relic slot), 341 with both slots when the map
			// is already collected, and 290 with only the map slot otherwise. Background_Right is
			// moved to an x equal to the chosen width each time.
			if (Utils.gameState.SurvivalMode) 
			{
				Background.dimensions = new Vector2(239f, 58f);
				Background_Right.gameObject.transform.localPosition = new Vector3(239f, Background_Right.gameObject.transform.localPosition.y, Background_Right.gameObject.transform.localPosition.z);
				Background_Map.gameObject.SetActive(false);
				Background_Relic.gameObject.SetActive(false);
			}
			else 
			{
				if (Utils.gameState.MapAlreadyCollected)
				{
					Background.dimensions = new Vector2(341f, 58f);
					Background_Right.gameObject.transform.localPosition = new Vector3(341f, Background_Right.gameObject.transform.localPosition.y, Background_Right.gameObject.transform.localPosition.z);
					Background_Map.gameObject.SetActive(true);
					Background_Relic.gameObject.SetActive(true);
				}
				else
				{
					Background.dimensions = new Vector2(290f, 58f);
					Background_Right.gameObject.transform.localPosition = new Vector3(290f, Background_Right.gameObject.transform.localPosition.y, Background_Right.gameObject.transform.localPosition.z);
					Background_Map.gameObject.SetActive(true);
					Background_Relic.gameObject.SetActive(false);
				}
			}
		}
		
		public void UpdateLabels()
		{
			// Gold is floored for display, so 12.7 shows as 12; the outline labels copy the main
			// labels' text.
			GoldLabel.text = System.Math.Floor(Utils.gameState.Gold).ToString();
			GoldLabelOutline.text = GoldLabel.text;
			CrystalLabel.text = Utils.gameState.Crystal.ToString();
			CrystalLabelOutline.text = CrystalLabel.text;

			// The map icon shows if either map flag is set.
			Map.gameObject.SetActive(Utils.gameState.MapAlreadyCollected || Utils.gameState.MapCollected);

			// If a relic is already collected, or every piece of the current relic has been
			// gathered, the display collapses to one full relic sprite on Relic1. Otherwise each
			// piece icon follows its own flag. Outside relic mode with no relic collected, the
			// relic icons are left unchanged.
			if (Utils.gameState.RelicAlreadyCollected)
			{
				Relic1.SetSprite("Interface_Status_Relic_Active");
				Relic1.gameObject.SetActive(true);
				Relic2.gameObject.SetActive(false);
				Relic3.gameObject.SetActive(false);
				Relic4.gameObject.SetActive(false);
			}
			else if (Utils.gameState.RelicMode)
			{
				if (Utils.gameState.RelicCount == Utils.gameState.RelicsCollected)
				{
					Relic1.SetSprite("Interface_Status_Relic_Active");
					Relic1.gameObject.SetActive(true);
					Relic2.gameObject.SetActive(false);
					Relic3.gameObject.SetActive(false);
					Relic4.gameObject.SetActive(false);
				}
				else
				{
					Relic1.gameObject.SetActive(Utils.gameState.Relic1);
					Relic2.gameObject.SetActive(Utils.gameState.Relic2);
					Relic3.gameObject.SetActive(Utils.gameState.Relic3);
					Relic4.gameObject.SetActive(Utils.gameState.Relic4);
				}
			}
		}
		
		public void ShowRelicEffect()
		{
			GetRelicEffect.gameObject.SetActive(true);
			GetRelicEffect.Play();
		}
		
		public void ShowMapEffect()
		{
			GetMapEffect.gameObject.SetActive(true);
			GetMapEffect.Play();
		}
		
		public void UpdateSpeedButtonSprite()
		{
			GameMenu_SpeedButton.SetSprite(Utils.gameState.speedMode ? "Interface_Button_FF_Active" : "Interface_Button_FF");
		}
		
		public void UpdatePauseButtonSprite()
		{
			GameMenu_PauseButton.SetSprite(Utils.gameState.Paused ? "Interface_Button_Pause_Active" : "Interface_Button_Pause");
		}
		
		public void SetupRelicUI()
		{
			// Gives each piece icon its "n of count" sprite for counts 2 to 4, while any other
			// count leaves the sprites as they are. This replaces the full relic sprite that
			// UpdateLabels may have put on Relic1.
			if (Utils.gameState.RelicMode)
			{
				if (Utils.gameState.RelicCount == 2)
				{
					Relic1.SetSprite("Interface_Status_Relic-1of2");
					Relic2.SetSprite("Interface_Status_Relic-2of2");
				}
				else if (Utils.gameState.RelicCount == 3)
				{
					Relic1.SetSprite("Interface_Status_Relic-1of3");
					Relic2.SetSprite("Interface_Status_Relic-2of3");
					Relic3.SetSprite("Interface_Status_Relic-3of3");
				}
				else if (Utils.gameState.RelicCount == 4)
				{
					Relic1.SetSprite("Interface_Status_Relic-1of4");
					Relic2.SetSprite("Interface_Status_Relic-2of4");
					Relic3.SetSprite("Interface_Status_Relic-3of4");
					Relic4.SetSprite("Interface_Status_Relic-4of4");
				}
			}
		}
		
		public void HideAllUI()
		{
			// Deactivates both groups rather than moving them, so ShowResourceBar, which only sets
			// the position, does not bring the bar back.
			ResourcesBackground.SetActive(false);
			MenuButtonsParent.SetActive(false);
		}
	}
}
