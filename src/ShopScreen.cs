/*
 * Runs the shop popup: it shows localised prices, turns presses on tagged buttons into store
 * purchases, reports purchase results in dialogs and redeems codes entered on a three-dial safe
 * screen. Awake hooks every object tagged ShopButton and subscribes to static purchase, jeweller
 * and ads events, and OnDestroy removes the static subscriptions again. Purchase outcomes arrive
 * through HandleIAPTransactionFinished, which applies them through Utils.HandleIAP and then raises
 * IAPHandled. Safe codes are downloaded into the codes field by GetSafeCodes, cached for five
 * minutes, and checked by ValidateCode against the used-code list kept in player data.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using I2.Loc;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using Dig.Common;

namespace Dig
{
	public class ShopScreen : MonoBehaviour
	{
		#region Custom Events

		public delegate void IAPHandledEventHandler();
		/// <summary>
		/// Raised at the end of every HandleIAPTransactionFinished call, whatever the transaction
		/// state, Cancelled included.
		/// </summary>
		public event IAPHandledEventHandler IAPHandled;

		#endregion

		// Fields (private serialised)
		[SerializeField] private PopupDialog popupScript = null;
		/// <summary>
		/// Error dialog for safe codes; ShowCodeDialog sets its text and shows it, while Show,
		/// Start and the back-button handler hide it.
		/// </summary>
		[SerializeField] private PopupDialog shopDialog = null;
		/// <summary>
		/// Purchase dialog, public so other code can open it; it shows product info, purchase
		/// results and safe-code rewards.
		/// </summary>
		[SerializeField] public ShopIAPDialog iapDialog = null;
		/// <summary>
		/// SafeScreen and SafeButton are always switched to opposite states by ShowSafeScreen.
		/// </summary>
		[SerializeField] private GameObject SafeScreen = null;
		[SerializeField] private Localize InvalidCodeText = null;
		[SerializeField] private GameObject SafeButton = null;
		[SerializeField] private GameObject RemoveAdsBadge = null;
		/// <summary>
		/// Each price label has a backup partner, and both go together to Utils.SetLocalisedPrice;
		/// in the purchased jeweller state the main label is shown and its backup hidden.
		/// </summary>
		[SerializeField] private TextMeshPro Diamonds1PriceLabel = null;
		[SerializeField] private TextMeshPro Diamonds1PriceLabelBackup = null;
		[SerializeField] private TextMeshPro Diamonds2PriceLabel = null;
		[SerializeField] private TextMeshPro Diamonds2PriceLabelBackup = null;
		[SerializeField] private TextMeshPro Diamonds3PriceLabel = null;
		[SerializeField] private TextMeshPro Diamonds3PriceLabelBackup = null;
		[SerializeField] private TextMeshPro Diamonds4PriceLabel = null;
		[SerializeField] private TextMeshPro Diamonds4PriceLabelBackup = null;
		[SerializeField] private TextMeshPro JewellerPriceLabel = null;
		[SerializeField] private TextMeshPro JewellerPriceLabelBackup = null;
		[SerializeField] private TextMeshPro PopupJewellerPriceLabel = null;
		[SerializeField] private TextMeshPro PopupJewellerPriceLabelBackup = null;
		[SerializeField] private TextMeshPro PopupSpecial1PriceLabel = null;
		[SerializeField] private TextMeshPro PopupSpecial1PriceLabelBackup = null;
		[SerializeField] private TextMeshPro PopupSpecial2PriceLabel = null;
		[SerializeField] private TextMeshPro PopupSpecial2PriceLabelBackup = null;
		[SerializeField] private tk2dSlicedSprite JewellerButtonSprite = null;
		/// <summary>
		/// The three dial numbers are joined in dial order to form the code that ValidateCode looks
		/// up.
		/// </summary>
		[SerializeField] private SafeDial SafeDial1 = null;
		[SerializeField] private SafeDial SafeDial2 = null;
		[SerializeField] private SafeDial SafeDial3 = null;
		[SerializeField] private GameObject Dialog_InvalidSafeCode = null;

		// Fields (private)
		private ObscuredString codes = null;
		private static Dictionary<string, int> wg = null;
		/// <summary>
		/// Time of the last successful download; it stays MinValue until one succeeds, and a null
		/// codes forces a fetch whatever its value.
		/// </summary>
		private DateTime codesLastChecked = DateTime.MinValue;

		#region Mono Overrides

		/// <summary>
		/// Each object tagged ShopButton must carry a tk2dButton, otherwise GetComponent returns
		/// null and the subscription throws.
		/// </summary>
		private void Awake()
		{
			// register 'button pressed' event handlers
			GameObject[] buttons = GameObject.FindGameObjectsWithTag("ShopButton");
			foreach (GameObject button in buttons)
			{
				tk2dButton tk2dButton = button.GetComponent<tk2dButton>();
				tk2dButton.ButtonPressedEvent += HandleButtonPressedEvent;
			}

			// register IAP event handlers
			IAPManager.IAPTransactionFinished += HandleIAPTransactionFinished;

			// register jeweller changed event handler
			Utils.HasJewellerChanged += HandleHasJewellerChanged;

			// add 'ads toggled' handler
			AdManager.ShowBannerAdsChanged += HandleShowAdsChanged;
		}

		/// <summary>
		/// Runs as a coroutine: the screen starts hidden with the safe screen and error dialog
		/// closed, and after two seconds any purchase left in the player's IAP queue is processed.
		/// </summary>
		private IEnumerator Start()
		{
			// position window to centre
			gameObject.transform.localPosition = new Vector3(0, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);

			// hide extra screens
			ShowSafeScreen(false);

			// hide dialogs
			shopDialog.Hide(false);

			// hide screen
			Hide(false);

			// wait
			yield return new WaitForSeconds(2f);

			// handle any unhandled purchases
			HandleUnhandledPurchases();
		}

		private void Update()
		{

		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resets the view each time it opens: safe screen and error dialog closed, the remove-ads
		/// badge matching the ad setting, and prices reloaded.
		/// </summary>
		public void Show(bool animate)
		{
			popupScript.Show(animate);
			ShowSafeScreen(false);
			shopDialog.Hide(false);
			RemoveAdsBadge.SetActive(Utils.ShowAds);
			RefreshPrices();
		}

		public void Hide(bool animate)
		{
			popupScript.Hide(animate);
		}

		#endregion

		#region Shop Methods

		/// <summary>
		/// Called on show, when jeweller ownership changes and when the IAP dialogs open. Before
		/// the jeweller is owned every offer label gets its store price and the button is green;
		/// once owned, only the four diamond prices refresh, the jeweller button turns grey and its
		/// label shows the localised purchased text.
		/// </summary>
		private void RefreshPrices()
		{
			Utils.SetLocalisedPrice(Diamonds1PriceLabel, Diamonds1PriceLabelBackup, IAPDefinitions.IAPType.Diamonds1);
			Utils.SetLocalisedPrice(Diamonds2PriceLabel, Diamonds2PriceLabelBackup, IAPDefinitions.IAPType.Diamonds2);
			Utils.SetLocalisedPrice(Diamonds3PriceLabel, Diamonds3PriceLabelBackup, IAPDefinitions.IAPType.Diamonds3);
			Utils.SetLocalisedPrice(Diamonds4PriceLabel, Diamonds4PriceLabelBackup, IAPDefinitions.IAPType.Diamonds4);
			if (!Utils.HasJeweller)
			{
				Utils.SetLocalisedPrice(JewellerPriceLabel, JewellerPriceLabelBackup, IAPDefinitions.IAPType.Jeweller);
				Utils.SetLocalisedPrice(PopupJewellerPriceLabel, PopupJewellerPriceLabelBackup, IAPDefinitions.IAPType.Jeweller);
				Utils.SetLocalisedPrice(PopupSpecial1PriceLabel, PopupSpecial1PriceLabelBackup, IAPDefinitions.IAPType.Special1);
				Utils.SetLocalisedPrice(PopupSpecial2PriceLabel, PopupSpecial2PriceLabelBackup, IAPDefinitions.IAPType.Special2);
				JewellerButtonSprite.SetSprite("Menu_Button_Green");
			}
			else
			{
				JewellerButtonSprite.SetSprite("Menu_Button_Grey");
				JewellerPriceLabel.text = LocalizationManager.GetTermTranslation("Shop/Purchased");
				JewellerPriceLabel.gameObject.SetActive(true);
				JewellerPriceLabelBackup.gameObject.SetActive(false);
			}
		}

		public void ShowJewellerIAPDialog()
		{
			iapDialog.Show(ShopIAPDialog.DialogType.Shop_IAPDialog_Jeweller, true);			
			RefreshPrices();
		}

		/// <summary>
		/// Must be started with StartCoroutine; the dialog opens after delay seconds of scaled
		/// time.
		/// </summary>
		public IEnumerator ShowSpecialOfferDialogWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			ShowSpecialOfferDialog();
		}

		public void ShowSpecialOfferDialog()
		{
			iapDialog.Show(ShopIAPDialog.DialogType.Shop_IAPDialog_SpecialOffer, true);
			// Saving is delayed by 0.3 seconds through a coroutine run on this object.
			StartCoroutine(Utils.Save(0.3f));
			RefreshPrices();
		}

		/// <summary>
		/// Reasons a safe code is refused; ShowCodeDialog maps each to a localisation term.
		/// </summary>
		private enum CodeResult : int
		{
			InvalidCode = 1,
			ExpiredCode = 2,
			CodeAlreadyUsed = 3,
			CannotValidate = 4
		};

		/// <summary>
		/// Reached through GetSafeCodes. Each line of codes has the form code,amount followed by
		/// optional licence IDs, and the first line whose code both matches and grants ends the
		/// search. Example: if testCode is "123", a line "123,50" grants 50 diamonds, "123,0"
		/// reports an expired code, and "123,50,X" grants only when the player's licenseID is X,
		/// otherwise the search goes on to later lines.
		/// </summary>
		private void ValidateCode()
		{
			// determine code
			try
			{
				// convert code
				string testCode = SafeDial1.GetDialNumber() + SafeDial2.GetDialNumber() + SafeDial3.GetDialNumber();

				// check codes not null
				if (codes == null)
				{
					// error
					ShowCodeDialog(CodeResult.CannotValidate);
					// return
					return;
				}

				// check it's not already used
				if ((Utils.playerData.UsedSafeCodes.ToString().Contains(testCode)) && ((!Utils.TestMode) || (!Utils.TestMode_IgnoreUsedDiamondCodes)))
				{
					// Reached when testCode appears in the used list, unless both TestMode and
					// TestMode_IgnoreUsedDiamondCodes are set.
					ShowCodeDialog(CodeResult.CodeAlreadyUsed);
					return;
				}

				// split up the lines
				string[] lines = codes.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				{
					// check for code in list
					foreach (string line in lines)
					{
						// split the line
						string[] bits = line.ToString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

						// check line doesn't have an empty code
						if (bits.Length < 2)
							continue;

						// check code match
						if (bits[0] != testCode)
							continue;

						// get amount
						int amount = System.Convert.ToInt32(bits[1]);

						// check -1 credit code
						if (amount <= 0)
						{
							// expired
							ShowCodeDialog(CodeResult.ExpiredCode);
							// return
							return;
						}

						// check if this is a WG or Steam specific code
						if (bits.Length > 2)
						{
							// Fields from index 2 onward are licence IDs; the code applies only if
							// one equals the player's licenseID, and if none does the outer loop
							// moves on to the next line.
							for (int i = 2; i < bits.Length; i++)
							{
								if (bits[i] == Utils.playerData.licenseID)
								{
									// mark as used
									Utils.playerData.UsedSafeCodes = Utils.playerData.UsedSafeCodes + testCode + ",";

									// add credits
									Utils.AddDiamonds(amount);
									// The code and a trailing comma were appended to UsedSafeCodes
									// before the diamonds were added.
									Utils.LogEvent("Safe Code Success", "Success Code", testCode);
									iapDialog.ShowSuccessSafeDiamonds(amount);

									// stop
									return;
								}
							}

							// not got the correct license ID
						}
						else
						{
							// mark as used
							Utils.playerData.UsedSafeCodes = Utils.playerData.UsedSafeCodes + testCode + ",";

							// add credits
							Utils.AddDiamonds(amount);
							// Lines with exactly a code and an amount apply to every player.
							Utils.LogEvent("Safe Code Success", "Success Code", testCode);
							iapDialog.ShowSuccessSafeDiamonds(amount);

							// stop
							return;
						}
					}
					// failed to process it
					ShowCodeDialog(CodeResult.InvalidCode);
					// Reached when no line both matched and granted, including codes tied only to
					// other licence IDs.
					return;
				}
			}
			catch (Exception)
			{
				// error
				ShowCodeDialog(CodeResult.CannotValidate);
				// Any exception, such as a non-numeric amount rejected by Convert.ToInt32, is
				// reported as CannotValidate.
				return;
			}
		}

		/// <summary>
		/// Activates the error object, logs the result name, picks the matching localisation term
		/// and shows the shop dialog; values outside the switch fall back to the cannot-validate
		/// text.
		/// </summary>
		private void ShowCodeDialog(CodeResult result)
		{
			// show invalid code dialog
			Dialog_InvalidSafeCode.SetActive(true);

			// log error
			Utils.LogEvent("Safe Code Error", "Error Code", result.ToString(), false);

			String term;

			switch (result)
			{
				case CodeResult.CannotValidate:
					term = "Shop/Safe_CantValidateCode";
					break;
				case CodeResult.ExpiredCode:
					term = "Shop/Safe_ExpiredCode";
					break;
				case CodeResult.InvalidCode:
					term = "Shop/Safe_InvalidCode";
					break;
				case CodeResult.CodeAlreadyUsed:
					term = "Shop/Safe_UsedCode";
					break;
				default:
					term = "Shop/Safe_CantValidateCode";
					break;
			}

			InvalidCodeText.SetTerm(term);
		
			// show popup
			shopDialog.Show(true);
		}

		/// <summary>
		/// Downloads the list when none is cached or the cache is older than five minutes, adding
		/// the current tick count to the query so each request URL differs. Spaces are stripped so
		/// lines compare exactly with the dial code. On a download error codes keeps its old value
		/// and the timestamp is left alone, so the next call retries; a still-null codes then makes
		/// ValidateCode report CannotValidate.
		/// </summary>
		private IEnumerator GetSafeCodes(bool validateCode)
		{
			// first check if codes is null or its been five minutes since last grabbed them
			if((codes == null) || (DateTime.Now > codesLastChecked.AddMinutes(5.0)))
			{
				// download the safe codes
				WWW wwwCodes = new WWW("https://www.studio.example/downloads/news/3.pt?t=" + DateTime.Now.Ticks.ToString());
				// Yielding the WWW object suspends the coroutine until the download ends.
				yield return wwwCodes;
				if (wwwCodes.error == null)
				{
					// read it in
					codes = wwwCodes.text.Replace(" ", string.Empty);

					// store now for next time
					codesLastChecked = DateTime.Now;
				}

				// tidy up
				wwwCodes.Dispose();
			}

			// proceed
			if (validateCode)
				ValidateCode();
		}

		#endregion

		#region IAP Methods

		/// <summary>
		/// Dispatches on the pressed button's GameObject name, so a renamed button no longer
		/// matches its case; names not listed do nothing.
		/// </summary>
		private void HandleButtonPressedEvent(tk2dButton source)
		{
			switch (source.name)
			{
				case "Shop_Close":
					// While Utils.InGame is true the close button does nothing.
					if (!Utils.InGame)
					{
						Hide(true);
					}
					break;
				
				case "Shop_RestorePurchases":
					Utils.iapManager.RestorePurchases();
					break;

				case "Shop_Safe":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					// Opening the safe prefetches codes without validating, so a submit within
					// five minutes reuses the cache.
					StartCoroutine(GetSafeCodes(false));
					SafeDial1.ResetDial();
					SafeDial2.ResetDial();
					SafeDial3.ResetDial();
					ShowSafeScreen(true);
                    Utils.LogEvent("View Shop Safe", false);
					break;

				case "Safe_Facebook":
					Utils.OpenURL("Safe", "https://www.facebook.com/SelriVik");
					break;

				case "Safe_CodeSubmit":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					// Download and validation run in one coroutine, so validation always follows
					// the download attempt.
					StartCoroutine(GetSafeCodes(true));
					break;

				case "Safe_Back":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
					ShowSafeScreen(false);
					break;

				case "Shop_SupportForum":
					Utils.OpenURL("Shop", "http://www.studio.example/community/forum/support/");
					break;
				
				case "Shop_DialogClose":
					shopDialog.Hide(true);
					break;
				
				case "IAPDialog_Close":
					iapDialog.Hide(true);
					// Closing the purchase dialog gives the next queued purchase a chance to be
					// processed.
					HandleUnhandledPurchases();
					break;

				case "Shop_JewellerInfo":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
					ShowJewellerIAPDialog();
					break;
				
				case "Shop_Diamonds1":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Diamonds1);
					break;

				case "Shop_Diamonds2":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Diamonds2);
					break;

				case "Shop_Diamonds3":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Diamonds3);
					break;

				case "Shop_Diamonds4":
					Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
					Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Diamonds4);
					break;
				
				case "Shop_Jeweller":
					// The jeweller cannot be bought again once owned.
					if (!Utils.HasJeweller)
					{
						Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Jeweller);
					}
					break;

				case "Shop_IAPDialog_Jeweller":
					if (!Utils.HasJeweller)
					{
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Jeweller);
					}
					break;

				case "Shop_IAPDialog_Special1":
					// Special1 is also blocked once the jeweller is owned, while Special2 and the
					// diamond packs have no such check.
					if (!Utils.HasJeweller)
					{
						Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Special1);
					}
					break;

				case "Shop_IAPDialog_Special2":
					Utils.iapManager.BuyProduct(IAPDefinitions.IAPType.Special2);
					break;
			}
		}

		/// <summary>
		/// Maps each transaction state to a result dialog. For Complete, Utils.HandleIAP applies
		/// the purchase and the success dialog shows only when it returns true; Cancelled shows
		/// nothing.
		/// </summary>
		private void HandleIAPTransactionFinished(IAPDefinition iap, IAPManager.IAPTransactionState transactionState)
		{
			if (transactionState == IAPManager.IAPTransactionState.Complete)
			{
				// transaction complete
				// check if we amended the money on app or if we need to wait for manual update / restore purchase
				if (Utils.HandleIAP(iap))
				{
                    iapDialog.ShowSuccessIAP(iap);
				}
			}
			else if (transactionState == IAPManager.IAPTransactionState.NotInitialised)
			{
				// not initialised
				iapDialog.Show(ShopIAPDialog.DialogType.Result_NotInitialised, true);
			}
			else if (transactionState == IAPManager.IAPTransactionState.Failed)
			{
				// failed
				iapDialog.Show(ShopIAPDialog.DialogType.Result_Failed, true);
			}
			else if (transactionState == IAPManager.IAPTransactionState.Cancelled)
			{
				// cancelled - do nothing
			}
			else if (transactionState == IAPManager.IAPTransactionState.Deferred)
			{
				// deferred
				iapDialog.Show(ShopIAPDialog.DialogType.Result_Deferred, true);
			}
			else if (transactionState == IAPManager.IAPTransactionState.Refunded)
			{
				// refunded
				iapDialog.Show(ShopIAPDialog.DialogType.Result_Refunded, true);
			}
			else if (transactionState == IAPManager.IAPTransactionState.Restored)
			{
				// restored
				iapDialog.Show(ShopIAPDialog.DialogType.Result_Restored, true);
				// Only the restored state is logged here.
				Utils.LogEvent("Restore Purchases", "Success", "1");
			}

			// fire handle event
			if (IAPHandled != null)
				IAPHandled();
		}

		/// <summary>
		/// PurchasingUnavailable shows the not-initialised dialog, UserCancelled shows nothing, and
		/// each other listed reason shows the failed dialog; a reason not listed shows no dialog.
		/// </summary>
		public void ShowError(PurchaseFailureReason failureReason)
		{
			switch (failureReason)
			{
				case PurchaseFailureReason.DuplicateTransaction:
					iapDialog.Show(ShopIAPDialog.DialogType.Result_Failed, true);
					break;

				case PurchaseFailureReason.ExistingPurchasePending:
					iapDialog.Show(ShopIAPDialog.DialogType.Result_Failed, true);
					break;

				case PurchaseFailureReason.PaymentDeclined:
					iapDialog.Show(ShopIAPDialog.DialogType.Result_Failed, true);
					break;

				case PurchaseFailureReason.ProductUnavailable:
					iapDialog.Show(ShopIAPDialog.DialogType.Result_Failed, true);
					break;

				case PurchaseFailureReason.PurchasingUnavailable:
					iapDialog.Show(ShopIAPDialog.DialogType.Result_NotInitialised, true);
					break;

				case PurchaseFailureReason.SignatureInvalid:
					iapDialog.Show(ShopIAPDialog.DialogType.Result_Failed, true);
					break;

				case PurchaseFailureReason.UserCancelled:
					break;

				case PurchaseFailureReason.Unknown:
					iapDialog.Show(ShopIAPDialog.DialogType.Result_Failed, true);
					break;
			}
		}

        /// <summary>
        /// The event argument is not read; the badge takes Utils.ShowAds directly.
        /// </summary>
        private void HandleShowAdsChanged(bool showAds)
        {
            RemoveAdsBadge.SetActive(Utils.ShowAds);
        }

        private void HandleHasJewellerChanged(object sender, EventArgs e)
        {
            RefreshPrices();
        }

		/// <summary>
		/// Works on the comma-separated IAPQueue in player data, looking up only its first entry by
		/// name with IAPDefinitions.GetIAPDefinition. Called two seconds after Start and whenever
		/// the purchase dialog is closed. Any exception is caught and ignored.
		/// </summary>
		public void HandleUnhandledPurchases()
		{
			if (Utils.playerData.IAPQueue != null && Utils.playerData.IAPQueue != string.Empty)
			{
				try
				{
					string[] tmpIAPList = Utils.playerData.IAPQueue.ToString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
					// A queue holding only commas splits into nothing and is cleared.
					if (tmpIAPList.Length == 0)
					{
						Utils.playerData.IAPQueue = string.Empty;
					}
					else
					{
						// find IAPType from string
                        IAPDefinition iap = IAPDefinitions.GetIAPDefinition(tmpIAPList[0]);
						// An entry with no matching definition is left in place and nothing is
						// shown.
						if (iap != null)
						{
							// transaction complete
							// check if we amended the money on app or if we need to wait for manual update / restore purchase
							if (Utils.HandleIAP(iap))
							{
								iapDialog.ShowSuccessIAP(iap);
							}
						}
					}
				}
				catch (Exception)
				{

				}
			}
		}
		
		#endregion
	
		/// <summary>
		/// The static events outlive this object, so their handlers must be removed when it is
		/// destroyed.
		/// </summary>
		private void OnDestroy()
		{
			IAPManager.IAPTransactionFinished -= HandleIAPTransactionFinished;
			Utils.HasJewellerChanged -= HandleHasJewellerChanged;
			AdManager.ShowBannerAdsChanged -= HandleShowAdsChanged;
		}

	    /// <summary>
	    /// The safe screen and safe button are never shown together, and the remove-ads badge shows
	    /// only on the main shop view when ads are on.
	    /// </summary>
	    private void ShowSafeScreen(bool show)
	    {
		    SafeScreen.SetActive(show);
		    SafeButton.SetActive(!show);
			RemoveAdsBadge.SetActive((!show) && Utils.ShowAds);
		}

		/// <summary>
		/// Closes one open layer per back press, in order: error dialog, purchase dialog, then safe
		/// screen; returns false when none was open.
		/// </summary>
		public bool HandleBackButtonForDialogs()
		{
			if (shopDialog.IsActive())
			{
				shopDialog.Hide(true);
				return true;
			}
			if (iapDialog.IsActive())
			{
				iapDialog.Hide(true);
				return true;
			}
			if (SafeScreen.activeSelf)
			{
				ShowSafeScreen(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hides the whole shop if it is open and reports whether it did.
		/// </summary>
		public bool HandleBackButtonForMain()
		{
			if (popupScript.IsActive())
			{
				Hide(true);
				return true;
			}
			return false;
		}
	}
}
