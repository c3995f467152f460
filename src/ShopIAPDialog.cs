/*
 * Hosts several mutually exclusive panels in one popup: shop offers, success messages for
 * purchases and diamond rewards, and purchase result notices. Each public Show method first calls
 * HideAllDialogs, then activates one background size and one panel, sets localized text, and opens
 * PopupScript. The success methods also start a celebration through ShowDiamondEffect, which picks
 * a particle tier by diamond amount, or play star effects when no diamonds are involved. Start
 * hides the popup without animation.
 */
using UnityEngine;

using Dig.Common; 


namespace Dig 
{
    public class ShopIAPDialog : MonoBehaviour
    {

        /// <summary>
        /// Show has cases for the two shop types and the Result_ types. The success panels are
        /// opened through the ShowSuccess methods instead.
        /// </summary>
        public enum DialogType 
        {
            Shop_IAPDialog_Jeweller, 
            Shop_IAPDialog_SpecialOffer, 
            Success_Diamonds1, 
            Success_Diamonds2, 
            Success_Diamonds3, 
            Success_Diamonds4, 
            Result_Failed, 
            Result_Deferred, 
            Result_Refunded, 
            Result_Restored, 
            Result_NotInitialised
        }

        public PopupDialog PopupScript; 

        public GameObject Shop_IAPDialog_JewellerIAP; 
        public GameObject Shop_IAPDialog_JewellerIAP_BuyButton; 
        public GameObject Shop_IAPDialog_Special1IAP; 
        public GameObject Shop_IAPDialog_Special2IAP; 
        public GameObject Success_General; 
        public GameObject Result_Failed; 
        public GameObject Result_General; 

        public GameObject Background_Small ;
        public GameObject Background_Large ;
        public GameObject Background_ExtraLarge ;

        public GameObject Shop_IAPDialog_JewellerIAP_RemovesAdsBadge; 
        
        public I2.Loc.Localize SuccessGeneralTitle; 
        public TMPro.TextMeshPro SuccessGeneralDesc; 
        public I2.Loc.Localize ResultGeneralTitle; 
        public I2.Loc.Localize ResultGeneralDesc; 

        public ParticleSystem StarEffect1; 
        public ParticleSystem StarEffect2; 

        public ParticleSystem Diamonds_XS; 
        public ParticleSystem Diamonds_S; 
        public ParticleSystem Diamonds_M; 
        public ParticleSystem Diamonds_L; 
        public ParticleSystem Diamonds_XL; 

        /// <summary>
        /// 1 selects the first special offer panel. Any other value selects the second.
        /// </summary>
        public int ActiveSpecialOffer = 1;

        public TMPro.TextMeshPro Title; 
        public TMPro.TextMeshPro Description; 


        void Start()
        {

            Hide(false); 
        }

        void Update()
        {
        }

        public bool IsActive()
        {

            return PopupScript.IsActive(); 
        }


        /// <summary>
        /// The description is the amount followed by the translated "Shop/Diamonds" term. For
        /// example, 500 gives "500" plus that term and plays the XS diamond effect.
        /// </summary>
        public void ShowSuccessSafeDiamonds(int diamonds)
        {

            HideAllDialogs(); 

            Background_Small.SetActive(true); 
            Success_General.SetActive(true); 
     		
     		PopupScript.Show(true, 0.1f); 

            SuccessGeneralDesc.text = diamonds.ToString() + " " + I2.Loc.LocalizationManager.GetTermTranslation("Shop/Diamonds", true, 0, true, false, null, null);  
            SuccessGeneralTitle.SetTerm("Shop/SafeOpened"); 

            ShowDiamondEffect(diamonds); 
        }

        /// <summary>
        /// Same layout as the safe reward, but the amount is prefixed with "+" and the title term
        /// is "Shop/Success".
        /// </summary>
        public void ShowSuccessVideoDiamonds(int diamonds)
        {

            HideAllDialogs(); 

            Background_Small.SetActive(true); 
            Success_General.SetActive(true); 
     		
     		PopupScript.Show(true, 0.1f); 

            SuccessGeneralDesc.text = "+" + diamonds.ToString() + " " + I2.Loc.LocalizationManager.GetTermTranslation("Shop/Diamonds", true, 0, true, false, null, null); 
            SuccessGeneralTitle.SetTerm("Shop/Success"); 

            ShowDiamondEffect(diamonds); 
        }

        /// <summary>
        /// Builds the description one optional line at a time. Each piece is prefixed with a
        /// newline only if desc already has text, so there is never a leading blank line. For
        /// example, 5000 diamonds with UnlocksJeweller gives two lines. The ads-removed line also
        /// needs fewer than 2 non-consumables owned.
        /// </summary>
        public void ShowSuccessIAP(IAPDefinition iap)
        {

            HideAllDialogs(); 

            Background_Small.SetActive(true); 
            Success_General.SetActive(true); 


            string desc = iap.Diamonds > 0 ? iap.Diamonds.ToString() + " " + I2.Loc.LocalizationManager.GetTermTranslation("Shop/Diamonds", true, 0, true, false, null, null) : string.Empty; 
            desc += iap.UnlocksJeweller ? ( desc != string.Empty ? "\n" : string.Empty  ) + I2.Loc.LocalizationManager.GetTermTranslation("Shop/JewellerUnlocked", true, 0, true, false, null, null) : string.Empty; 

            desc += ( iap.IAPType == IAPDefinitions.IAPType.Castle1 || iap.IAPType == IAPDefinitions.IAPType.Castle2 || iap.IAPType == IAPDefinitions.IAPType.Castle3 ) ? ( desc != string.Empty ? "\n" : string.Empty  ) + I2.Loc.LocalizationManager.GetTermTranslation("Shop/CastleUnlocked", true, 0, true, false, null, null) : string.Empty; 
            desc += ( iap.IAPType == IAPDefinitions.IAPType.Special2 ) ? ( desc != string.Empty ? "\n" : string.Empty  ) + I2.Loc.LocalizationManager.GetTermTranslation("Shop/CastlesUnlocked", true, 0, true, false, null, null) : string.Empty; 
            
            desc += ( iap.HidesAds && Utils.GetNumberOfNonConsumablesOwned() < 2) ? ( desc != string.Empty ? "\n" : string.Empty  ) + I2.Loc.LocalizationManager.GetTermTranslation("Shop/AdsRemoved", true, 0, true, false, null, null) : string.Empty; 



            PopupScript.Show(true, 0.1f); 

            SuccessGeneralDesc.text = desc; 
            SuccessGeneralTitle.SetTerm("Shop/PurchaseSuccessful"); 

            // The celebration is chosen in order: diamonds first, then the jeweller unlock, then
            // stars with the upgrade sound for any other purchase.
            if(iap.Diamonds > 0)
            {
                ShowDiamondEffect(iap.Diamonds); 
            } 
            else if(iap.UnlocksJeweller) 
            {
                // A fixed 4000 lands in the >= 4000 tier, so the jeweller unlock plays Diamonds_M.
                ShowDiamondEffect(4000); 
            }
            else 
            {
                Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Upgrade); 

                StarEffect1.gameObject.SetActive(true); 
                StarEffect1.Play(); 
                StarEffect2.gameObject.SetActive(true); 
                StarEffect2.Play(); 

            }




        }



        /// <summary>
        /// Panel and background choices are set before PopupScript.Show. A type without a case here
        /// opens the popup with every panel hidden.
        /// </summary>
        public void Show(DialogType type, bool animate)
        {

            HideAllDialogs(); 


            switch(type)
            {

                case DialogType.Result_Deferred: 
                    Background_Small.SetActive(true); 
                    Result_General.SetActive(true); 

                    ResultGeneralTitle.SetTerm("Shop/DeferredTitle"); 
                    ResultGeneralDesc.SetTerm("Shop/DeferredDesc"); 


                    break; 

                case DialogType.Result_Refunded: 
                    Background_Small.SetActive(true); 
                    Result_General.SetActive(true); 

                    ResultGeneralTitle.SetTerm("Shop/RefundTitle"); 
                    ResultGeneralDesc.SetTerm("Shop/RefundDesc"); 

                    break; 

                case DialogType.Result_NotInitialised: 
                    Background_Small.SetActive(true); 
                    Result_General.SetActive(true); 

                    ResultGeneralTitle.SetTerm("Shop/NotInitialisedTitle"); 
                    ResultGeneralDesc.SetTerm("Shop/NotInitialisedDesc"); 

                    break; 

                case DialogType.Result_Restored: 
                    Background_Small.SetActive(true); 
                    Result_General.SetActive(true); 

                    ResultGeneralTitle.SetTerm("Shop/RestoredTitle"); 
                    ResultGeneralDesc.SetTerm("Shop/RestoredDesc"); 

                    break; 

                case DialogType.Result_Failed: 
                    Background_Large.SetActive(true); 
                    Result_Failed.SetActive(true); 
                    break; 

                case DialogType.Shop_IAPDialog_Jeweller: 
                    Background_Large.SetActive(true); 
                    Shop_IAPDialog_JewellerIAP.SetActive(true); 
                    // The removes-ads badge is shown only while Utils.ShowAds is true.
                    Shop_IAPDialog_JewellerIAP_RemovesAdsBadge.SetActive(Utils.ShowAds); 
                    
                    break; 

                case DialogType.Shop_IAPDialog_SpecialOffer: 
                    Background_ExtraLarge.SetActive(true); 
                    
                    if(ActiveSpecialOffer == 1)
                    {
                        Shop_IAPDialog_Special1IAP.SetActive(true); 
                        // Opening the offer marks it as seen in playerData. This happens even when
                        // animate is false.
                        Utils.playerData.SeenSpecialOffer1 = true; 
                    } 
                    else 
                    {
                        Shop_IAPDialog_Special2IAP.SetActive(true); 
                        Utils.playerData.SeenSpecialOffer2 = true; 
                    }


                    break; 

            }

            PopupScript.Show(animate); 

            // Runs for every type, not only the jeweller panel. The buy button is hidden once the
            // jeweller is owned.
            Shop_IAPDialog_JewellerIAP_BuyButton.SetActive(!Utils.HasJeweller); 
        }


        public void Hide(bool animate)
        {

            PopupScript.Hide(animate); 
            
        }

        /// <summary>
        /// Only the backgrounds and panels are reset here. Particle and star objects that were
        /// activated earlier stay active.
        /// </summary>
        private void HideAllDialogs()
        {

            Background_Small.SetActive(false); 
            Background_Large.SetActive(false); 
            Background_ExtraLarge.SetActive(false); 

            Result_General.SetActive(false); 
            Success_General.SetActive(false); 
            Result_Failed.SetActive(false); 
            Shop_IAPDialog_JewellerIAP.SetActive(false); 
            Shop_IAPDialog_Special1IAP.SetActive(false); 
            Shop_IAPDialog_Special2IAP.SetActive(false);             
        }

        /// <summary>
        /// Amounts of zero or less do nothing. Tiers: 30000 and up plays XL, 10000 to 29999 plays
        /// L, 4000 to 9999 plays M, 1500 to 3999 plays S, and 1 to 1499 plays XS. For example,
        /// 12000 plays Diamonds_L.
        /// </summary>
        private void ShowDiamondEffect(int diamonds)
        {

            if(diamonds > 0)
            {

                // Restores normal time scale so the particle effect runs even if the game was
                // slowed or paused.
                Time.timeScale = 1.0f; 

                // The sound is skipped when no audio manager exists, but the particle effect still
                // plays.
                if(Utils.gameAudioManager != null)
                {
                    Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.GetDiamonds); 
                }

                if(diamonds >= 30000) 
                {
                    Diamonds_XL.gameObject.SetActive(true); 
                    Diamonds_XL.Play(); 
                }
                else if(diamonds >= 10000) 
                {
                    Diamonds_L.gameObject.SetActive(true); 
                    Diamonds_L.Play(); 
                }
                else if(diamonds >= 4000) 
                {
                    Diamonds_M.gameObject.SetActive(true); 
                    Diamonds_M.Play(); 
                }
                else if(diamonds >= 1500) 
                {
                    Diamonds_S.gameObject.SetActive(true); 
                    Diamonds_S.Play(); 
                }
                else 
                {
                    Diamonds_XS.gameObject.SetActive(true); 
                    Diamonds_XS.Play(); 
                }

            }

        }

    }

}
