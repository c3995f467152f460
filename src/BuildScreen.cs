/*
 * Drives a paged build popup that cycles through six items: four castles, a jeweller and ad
 * removal. Each page index selects a localisation key prefix. ShowPage sets the title,
 * description, badges, tower count text, in-game checkbox and buy button state, then UpdateGraphic
 * swaps the castle model or item sprite. The buy button either selects an owned castle or starts a
 * purchase through Utils.iapManager. Purchase results, jeweller ownership changes and ad setting
 * changes all come back through events that call Refresh to redraw the current page. Showing
 * forces the ice castle page until it has been seen, and an animated close marks it seen and
 * saves.
 */
using System;
using UnityEngine;
using tk2dRuntime.TileMap;
using Dig.Common;
using I2.Loc;

namespace Dig
{
	public class BuildScreen : MonoBehaviour
	{
		[SerializeField] PopupDialog popupScript;
		[SerializeField] MenuCastle castle;

		[SerializeField] Localize Title;
		[SerializeField] Localize Description;
		[SerializeField] GameObject RemoveAdsBadge;
		[SerializeField] GameObject NewItemBadge;

		[SerializeField] tk2dSlicedSprite BuyButton;
		[SerializeField] tk2dButton BuyButtonScript;
		[SerializeField] TMPro.TextMeshPro BuyButtonLabel;
		[SerializeField] TMPro.TextMeshPro BuyButtonLabelBackup;
        [SerializeField] TMPro.TextMeshPro TowerCount;

		[SerializeField] GameObject ShowInGameCheckBox;
		[SerializeField] GameObject ShowInGameCheckSprite;

		[SerializeField] tk2dSprite Sheep;
		[SerializeField] ParticleSystem SheepEffect;

		[SerializeField] tk2dSprite Jeweller;
		[SerializeField] ParticleSystem JewellerEffect;

		[SerializeField] ParticleSystem StarEffect;

		[SerializeField] GameObject BuildMenuAlert;

		/// <summary>
		/// The current page, from 0 to 5. It also selects the branch in HandleBuyButton and which
		/// flag the checkbox toggles.
		/// </summary>
		private int index;
		private bool buyButtonEnabled = true;
		/// <summary>
		/// Page order is fixed by these indices and must match the case numbers in ShowPage,
		/// UpdateGraphic and HandleBuyButton. Each key is given _Title and _Desc suffixes.
		/// </summary>
		private string[] localiseKeys = new string[6];

		void Awake ()
		{
			localiseKeys[0] = "Build/Castle_Default";
			localiseKeys[1] = "Build/Castle_Dwarf";
			localiseKeys[2] = "Build/Castle_Dark";
			localiseKeys[3] = "Build/Castle_Freeze";
			localiseKeys[4] = "Build/Jeweller";
			localiseKeys[5] = "Build/RemoveAds";

			foreach (var buttonObject in GameObject.FindGameObjectsWithTag("BuildButton"))
			{
				var buttonScript = buttonObject.GetComponent<tk2dButton>();
				buttonScript.ButtonPressedEvent += HandleButtonPressedEvent;
			}

			// These static event subscriptions are removed in OnDestroy.
			Utils.HasJewellerChanged += Utils_HasJewellerChanged;
			AdManager.ShowBannerAdsChanged += HandleShowAdsChanged;
		}

		void OnDestroy ()
		{
			AdManager.ShowBannerAdsChanged -= HandleShowAdsChanged;
			Utils.HasJewellerChanged -= Utils_HasJewellerChanged;

			// Pairs with the subscription made in Start.
			Utils.shopScreen.IAPHandled -= new ShopScreen.IAPHandledEventHandler (shopScreen_IAPHandled);
		}

		void Start ()
		{
			Utils.shopScreen.IAPHandled += new ShopScreen.IAPHandledEventHandler (shopScreen_IAPHandled);

			// Draws page 0 before hiding, because index starts at 0.
			ShowPage(index);

			Hide(false);
		}
		
		void Update ()
		{
		}

		public void Show(bool animate)
		{
			// Until the ice castle has been seen, the popup always opens on page 3, where ShowPage
			// also turns on the new-item badge.
			if(!Utils.playerSave.SeenBuildIceCastle)
			{
				ShowPage(3);
			}
			else
			{
				ShowPage(index);
			}

			popupScript.Show(animate);
		}

		public void Hide(bool animate)
		{
			// Only an animated close marks the ice castle as seen, so the non-animated Hide called
			// from Start leaves the flag unchanged.
			if(animate && !Utils.playerSave.SeenBuildIceCastle)
			{
				Utils.playerSave.SeenBuildIceCastle = true;
				BuildMenuAlert.gameObject.SetActive(false);
			}

			popupScript.Hide(animate);
			// A save coroutine is started on every hide, including the one from Start.
			StartCoroutine(Utils.Save(0.3f));
		}
		
		void HandleButtonPressedEvent(tk2dButton source)
		{
			switch (source.name)
			{
				case "Build_Close":
				{
					Hide(true);
					break;
				}

				case "Build_Next":
				{
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					// ShowPage wraps out-of-range indices, so Next from page 5 goes to 0 and Prev
					// from page 0 goes to 5.
					ShowPage(index + 1);
					break;
				}

				case "Build_Prev":
				{
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					ShowPage(index - 1);
					break;
				}

				case "ShowInGameCheckBox":
				{
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
					// The checkbox is visible only on pages 4 and 5. On any other index, only the
					// sound plays.
					if(index == 4)
					{
						Utils.playerData.ShowJewellerInGame = !Utils.playerData.ShowJewellerInGame;
						ShowInGameCheckSprite.gameObject.SetActive(Utils.playerData.ShowJewellerInGame);

						Utils.LogEvent("Build Graphic Toggled - Jeweller", "Turned On", Utils.playerData.ShowJewellerInGame ? "1" : "0", true, true);
					}
					else if(index == 5)
					{
						Utils.playerData.ShowRemoveAdsInGame = !Utils.playerData.ShowRemoveAdsInGame;
						ShowInGameCheckSprite.gameObject.SetActive(Utils.playerData.ShowRemoveAdsInGame);
						
						Utils.LogEvent("Build Graphic Toggled - Remove Ads", "Turned On", Utils.playerData.ShowRemoveAdsInGame ? "1" : "0", true, true);
					}

					break;
				}

				case "Build_Buy":
				{
					HandleBuyButton();
					break;
				}
			}
		}

		/// <summary>
		/// On castle pages, an owned castle is selected with the star effect, and the page is
		/// redrawn so the button reads as active. An unowned castle starts a purchase, and
		/// completion returns through shopScreen_IAPHandled. Page 0 never needs a purchase.
		/// </summary>
		void HandleBuyButton()
		{
			Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
			
			switch(index)
			{
				case 0:
				{
					// Default Castle
					Utils.SetSelectedCastle(0);
					
					StarEffect.gameObject.SetActive(true);
					StarEffect.Play();
					
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Upgrade);

					Refresh(true, false);

					break;
				}

				case 1:
				{
					// Dwarf Castle
					if(Utils.HasCastle1)
					{
						Utils.SetSelectedCastle(1);
						
						StarEffect.gameObject.SetActive(true);
						StarEffect.Play();
						
						Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Upgrade);
						
						Refresh(true, false);
					}
					else
					{
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Castle1);
					}

					break;
				}

				case 2:
				{
					// Dark Castle
					if(Utils.HasCastle2)
					{
						Utils.SetSelectedCastle(2);
						
						StarEffect.gameObject.SetActive(true);
						StarEffect.Play();
						Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Upgrade);
						Refresh(true, false);
					}
					else
					{
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Castle2);
					}

					break;
				}

				case 3:
				{
					// Ice Castle
					if(Utils.HasCastle3)
					{
						Utils.SetSelectedCastle(3);
						
						StarEffect.gameObject.SetActive(true);
						StarEffect.Play();
						Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Upgrade);
						Refresh(true, false);
					}
					else
					{
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Castle3);
					}

					break;
				}

				// The jeweller and ad removal pages only ever buy. Once the item is owned,
				// ShowPage disables the button through SetupBuyButtonAsPurchased.
				case 4:
				{
					// Jeweller
					if(!Utils.HasJeweller)
					{
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Jeweller);
					}

					break;
				}
				
				case 5:
				{
					// Remove Ads
					if(Utils.ShowAds)
					{
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.RemoveAds);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Redraws by running ShowPage again on the current index. Because the index is unchanged,
		/// the graphic is set up without animation.
		/// </summary>
		void Refresh(bool description, bool castle)
		{
			if(description)
			{
				ShowPage(index);
			}
		}

		void ShowPage(int newIndex)
		{
			// Wraps out-of-range indices: -1 becomes 5 and 6 becomes 0.
			if(newIndex < 0)
			{
				newIndex = localiseKeys.Length - 1;
			}
			else if(newIndex >= localiseKeys.Length)
			{
				newIndex = 0;
			}

			Title.SetTerm(localiseKeys[newIndex] + "_Title");
			Description.SetTerm(localiseKeys[newIndex] + "_Desc");
			// Cleared on every page; only the ice castle page turns it back on.
			NewItemBadge.SetActive(false);

			switch(newIndex)
			{
				case 0:
				{
					// Default Castle
					RemoveAdsBadge.SetActive(false);
					TowerCount.gameObject.SetActive(true);
					// The localised tower count text has its [X] placeholder replaced with this
					// castle's number.
					TowerCount.text = I2.Loc.LocalizationManager.GetTermTranslation("Label/CastleTowerCount").Replace("[X]", "10");
					ShowInGameCheckBox.SetActive(false);
										
					if(Utils.GetSelectedCastle() == 0)
					{
						// Castle is in use
						SetupBuyButtonAsActive(true);
					}
					else
					{
						// Castle is not in use
						SetupBuyButtonAsActive(false);
					}

					break;
				}

				case 1:
				{
					// Dwarf Castle
					RemoveAdsBadge.SetActive(Utils.ShowAds);
					TowerCount.gameObject.SetActive(true);
					TowerCount.text = I2.Loc.LocalizationManager.GetTermTranslation("Label/CastleTowerCount").Replace("[X]", "8");
					ShowInGameCheckBox.SetActive(false);

					if(Utils.HasCastle1)
					{
						if(Utils.GetSelectedCastle() == 1)
						{
							// Castle is in use
							SetupBuyButtonAsActive(true);
						}
						else
						{
							// Castle is not in use
							SetupBuyButtonAsActive(false);
						}
					}
					else
					{
						SetupBuyButtonAsPrice(IAPDefinitions.IAPType.Castle1);
					}

					break;
				}

				case 2:
				{
					// Dark Castle
					RemoveAdsBadge.SetActive(Utils.ShowAds);
					TowerCount.gameObject.SetActive(true);
					TowerCount.text = I2.Loc.LocalizationManager.GetTermTranslation("Label/CastleTowerCount").Replace("[X]", "7");
					ShowInGameCheckBox.SetActive(false);

					if(Utils.HasCastle2)
					{
						if(Utils.GetSelectedCastle() == 2)
						{
							// Castle is in use
							SetupBuyButtonAsActive(true);
						}
						else
						{
							// Castle is not in use
							SetupBuyButtonAsActive(false);
						}
					}
					else
					{
						SetupBuyButtonAsPrice(IAPDefinitions.IAPType.Castle2);
					}

					break;
				}

				case 3:
				{
					// Ice Castle
					RemoveAdsBadge.SetActive(Utils.ShowAds);
					TowerCount.gameObject.SetActive(true);
					TowerCount.text = I2.Loc.LocalizationManager.GetTermTranslation("Label/CastleTowerCount").Replace("[X]", "7");
					ShowInGameCheckBox.SetActive(false);

					if(Utils.HasCastle3)
					{
						if(Utils.GetSelectedCastle() == 3)
						{
							// Castle is in use
							SetupBuyButtonAsActive(true);
						}
						else
						{
							// Castle is not in use
							SetupBuyButtonAsActive(false);
						}
					}
					else
					{
						SetupBuyButtonAsPrice(IAPDefinitions.IAPType.Castle3);
					}

					if(!Utils.playerSave.SeenBuildIceCastle)
					{
						NewItemBadge.SetActive(true);
					}

					break;
				}

				case 4:
				{
					// Jeweller
					RemoveAdsBadge.SetActive(Utils.ShowAds);
					TowerCount.gameObject.SetActive(false);
					// The show-in-game checkbox appears only once the item is owned. On page 5,
					// owned means Utils.ShowAds is false.
					ShowInGameCheckBox.SetActive(Utils.HasJeweller);
					ShowInGameCheckSprite.SetActive(Utils.playerData.ShowJewellerInGame);
					
					if(Utils.HasJeweller)
					{
						SetupBuyButtonAsPurchased();
					}
					else
					{
						SetupBuyButtonAsPrice(IAPDefinitions.IAPType.Jeweller);
					}


					break;
				}
				
				case 5:
				{
					// Remove Ads
					RemoveAdsBadge.SetActive(false);
					TowerCount.gameObject.SetActive(false);
					ShowInGameCheckBox.SetActive(!Utils.ShowAds);
					ShowInGameCheckSprite.SetActive(Utils.playerData.ShowRemoveAdsInGame);

					if(!Utils.ShowAds)
					{
						SetupBuyButtonAsPurchased();
					}
					else
					{
						SetupBuyButtonAsPrice(IAPDefinitions.IAPType.RemoveAds);
					}

					break;
				}
			}

			// Animates only when the page actually changes. index is updated afterwards, so the
			// comparison uses the previous page.
			UpdateGraphic(newIndex, index != newIndex);
			index = newIndex;
		}

		/// <summary>
		/// Hides both item sprites first, so at most one of the jeweller and the sheep is visible.
		/// Castle pages show the castle model; pages 4 and 5 hide it and play their own particle
		/// effect.
		/// </summary>
		void UpdateGraphic(int index, bool animate)
		{
			Jeweller.gameObject.SetActive(false);
			Sheep.gameObject.SetActive(false);
			
			switch(index)
			{
				case 0:
				{
					castle.Show();
					castle.SetupCastle(0, animate);
					break;
				}

				case 1:
				{
					castle.Show();
					castle.SetupCastle(1, animate);
					break;
				}

				case 2:
				{
					castle.Show();
					castle.SetupCastle(2, animate);
					break;
				}

				case 3:
				{
					castle.Show();
					castle.SetupCastle(3, animate);
					break;
				}

				case 4:
				{
					castle.Hide();

					Jeweller.gameObject.SetActive(true);
					JewellerEffect.gameObject.SetActive(true);
					JewellerEffect.Play();
					break;
				}

				case 5:
				{
					castle.Hide();
					
					Sheep.gameObject.SetActive(true);
					SheepEffect.gameObject.SetActive(true);
					SheepEffect.Play();
					break;
				}
			}
		}

		/// <summary>
		/// For the castle in use, the button turns grey and is disabled; otherwise it offers
		/// selection. Both paths show the main label and hide the backup label.
		/// </summary>
		void SetupBuyButtonAsActive(bool active)
		{
			if(active)
			{
				BuyButtonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Label/Active");
				BuyButton.SetSprite("Menu_Button_Grey");
				BuyButtonScript.enabled = false;
			}
			else
			{
				BuyButtonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Label/Select");
				BuyButton.SetSprite("Menu_Button_Green");
				BuyButtonScript.enabled = true;
			}
			
			BuyButtonLabel.gameObject.SetActive(true);
			BuyButtonLabelBackup.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unlike the other two setups, this does not switch the main and backup label objects
		/// itself; it passes both to Utils.SetLocalisedPrice.
		/// </summary>
		void SetupBuyButtonAsPrice(IAPDefinitions.IAPType IAPtype)
		{
			Utils.SetLocalisedPrice(BuyButtonLabel, BuyButtonLabelBackup, IAPtype);
			BuyButton.SetSprite("Menu_Button_Green");
			BuyButtonScript.enabled = true;
		}

		void SetupBuyButtonAsPurchased()
		{
			BuyButtonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Shop/Purchased");
			BuyButton.SetSprite("Menu_Button_Grey");
			BuyButtonScript.enabled = false;

			BuyButtonLabel.gameObject.SetActive(true);
			BuyButtonLabelBackup.gameObject.SetActive(false);
		}

		/// <summary>
		/// Each external change redraws the current page, so ownership, prices and badges stay
		/// current while the popup is open.
		/// </summary>
		void HandleShowAdsChanged (bool showAds)
		{
			Refresh(true, false);
		}

		void Utils_HasJewellerChanged (object sender, EventArgs e)
		{
			Refresh(true, false);
		}

		void shopScreen_IAPHandled ()
		{
			Refresh(true, false);
		}

		/// <summary>
		/// Returns true only if the popup was active and is now closing, which tells the caller the
		/// back press was consumed.
		/// </summary>
		public bool HandleBackButton ()
		{
			// Should we close dialog?
			var ret = false;
			
			// Only respond to hardware back button if popup is apparent
			if (popupScript.IsActive())
			{
				Hide (true);
				ret = true;
			}

			return ret;
		}
	}
}
