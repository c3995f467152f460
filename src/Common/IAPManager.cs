/*
 * Wraps Unity IAP for the game's eleven products: it registers consumable diamond packs and
 * non-consumable unlocks, starts purchases, validates receipts and records completed purchases in
 * player data. The store controller, extension provider and queue of pending product IDs are
 * static, so every instance shares them and they outlive any single instance. Unity IAP reports
 * back through OnInitialized or OnInitializeFailed, then through ProcessPurchase or
 * OnPurchaseFailed for each transaction. BuyProduct queues the product ID before InitiatePurchase.
 * ProcessPurchase records a purchase only for a queued ID, and the IAPTransactionFinished event
 * tells listeners the outcome.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Dig.Common
{
    /// <summary>
    /// Unity IAP Manager
    /// </summary>
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Set only in OnInitialized. Together with the extension provider, its non-null value is
        /// what IsInitialized tests, and because it is static a second IAPManager skips
        /// initialisation in Start.
        /// </summary>
        private static IStoreController m_StoreController;    
        private static IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// Product IDs whose purchase was started by BuyProduct. ProcessPurchase uses membership to
        /// tell these apart from transactions the store delivers without a BuyProduct call. Entries
        /// are removed on success or failure; buying the same product twice before completion adds
        /// it twice, and List.Remove drops one copy per call.
        /// </summary>
        private static List<string> PurchaseQueue = new List<string>();

        public delegate void IAPTransactionFinishedEventHandler(IAPDefinition iap, IAPTransactionState transactionState);
        /// <summary>
        /// Raised with the definition and Complete after a valid receipt, and with null and
        /// Restored from RestorePurchases, so listeners must accept a null definition.
        /// </summary>
        public static event IAPTransactionFinishedEventHandler IAPTransactionFinished;

        /// <summary>
        /// Starts as an empty lambda, so it stays non-null unless every handler, including that
        /// one, is removed. It is raised after ValidateNonConsumables and SetupIAPLicenses(false)
        /// have run.
        /// </summary>
        public static event Action IAPManagerInitialized = () => { };

        /// <summary>
        /// Outcomes passed to IAPTransactionFinished; within this class only Complete and Restored
        /// are ever raised.
        /// </summary>
        public enum IAPTransactionState
        {
            None, Complete, Failed, Cancelled, Deferred, Refunded, Restored, NotInitialised
        }

        private void Awake()
        {
        }

        void Start()
        {
            // Guarded by the static controller, so only the first IAPManager to start triggers
            // initialisation and later instances reuse the existing store.
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }
        }

        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            // Every product must be added to the builder before UnityPurchasing.Initialize,
            // because products.WithID in BuyProduct, HasProduct and ValidateNonConsumables can
            // only find registered IDs.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // The four diamond packs are consumable, so the store lets them be bought repeatedly.
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Diamonds1).ID, ProductType.Consumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Diamonds2).ID, ProductType.Consumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Diamonds3).ID, ProductType.Consumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Diamonds4).ID, ProductType.Consumable);

            // These seven non-consumables are exactly the set that ValidateNonConsumables checks
            // for receipts after initialisation.
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.RemoveAds).ID, ProductType.NonConsumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Jeweller).ID, ProductType.NonConsumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Special1).ID, ProductType.NonConsumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Special2).ID, ProductType.NonConsumable);

            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Castle1).ID, ProductType.NonConsumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Castle2).ID, ProductType.NonConsumable);
            builder.AddProduct(IAPDefinitions.GetIAPDefinition(IAPDefinitions.IAPType.Castle3).ID, ProductType.NonConsumable);

            // Asynchronous: the result arrives later on this instance through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            // Both fields are stored before ValidateNonConsumables, which does nothing unless
            // IsInitialized sees both of them set.
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

            ValidateNonConsumables();

            // Receives false after a successful initialisation and true in OnInitializeFailed;
            // ProcessPurchase passes !IsInitialized(), which keeps the same meaning.
            Utils.SetupIAPLicenses(false);

            // Needed because every handler, including the empty default, can be unsubscribed.
            if (IAPManagerInitialized != null)
            {
                IAPManagerInitialized();
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
            Utils.SetupIAPLicenses(true);
        }

        public bool IsInitialized()
        {
            // Both fields are set together in OnInitialized and this class never clears them, so
            // once this returns true it keeps returning true.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// Checks run in this order: store ready, diamond cap, jeweller already owned, product
        /// available. Any failure shows a shop error and queues nothing. On success it only starts
        /// the purchase; the result arrives later in ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public void BuyProduct(IAPDefinitions.IAPType iapType)
        {
            IAPDefinition iap = IAPDefinitions.GetIAPDefinition(iapType);

            if (IsInitialized())
            {
                // Refuses a pack that would push the balance over the cap before the store is
                // contacted. For example, with a cap of 10000, a balance of 9500 and a pack worth
                // 1000, the sum of 10500 exceeds the cap and the purchase is refused.
                if (Utils.playerData.Diamonds + iap.Diamonds > Utils.MaximumAllowedDiamonds)
                {
                    Utils.shopScreen.ShowError(PurchaseFailureReason.Unknown);
                    return;
                }

                // Stops the player from buying a product that unlocks the jeweller when they
                // already have it.
                if ((bool)Utils.HasJeweller && (bool)iap.UnlocksJeweller)
                {
                    Debug.Log("BuyProductID FAIL. Not initialized.");
                    Utils.shopScreen.ShowError(PurchaseFailureReason.Unknown);
                    return;
                }

                Product product = m_StoreController.products.WithID(iap.ID);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // The ID must be in the queue before InitiatePurchase, so that ProcessPurchase
                    // sees it as player-initiated and records it.
                    PurchaseQueue.Add(product.definition.id);
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    Utils.shopScreen.ShowError(PurchaseFailureReason.Unknown);
                }
            }
            else
            {
                // When the store isn't ready, the error is reported as PurchasingUnavailable
                // instead of Unknown.
                Utils.shopScreen.ShowError(PurchaseFailureReason.PurchasingUnavailable);
            }
        }

        public bool HasProduct(IAPDefinitions.IAPType type)
        {
            return HasProduct(IAPDefinitions.GetProductID(type));
        }

        /// <summary>
        /// hasReceipt shows whether the store holds a receipt for the product, which for
        /// non-consumables reflects ownership. Returns false before initialisation.
        /// </summary>
        public bool HasProduct(string productID)
        {
            if (IsInitialized())
            {
                return m_StoreController.products.WithID(productID).hasReceipt;
            }
            return false;
        }

        /// <summary>
        /// Prefers the store's localised price. Before initialisation, or if the lookup throws, it
        /// falls back to "$" followed by BasePrice.ToString(), so the fallback is always shown in
        /// dollars whatever the store currency.
        /// </summary>
        public string GetLocalisedPriceString(IAPDefinitions.IAPType type)
        {
            IAPDefinition iap = IAPDefinitions.GetIAPDefinition(type);

            try
            {
                if (IsInitialized())
                {
                    return m_StoreController.products.WithID(iap.ID).metadata.localizedPriceString;
                }
            }
            catch
            {
            }

            return "$" + iap.BasePrice.ToString();
        }

        /// <summary>
        /// A restore runs only on the macOS and iOS players; on other platforms the method only
        /// logs. In both cases IAPTransactionFinished fires with Restored right away, without
        /// waiting for the RestoreTransactions callback.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("RestorePurchases started ...");

                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // The callback only logs the success flag; individual restored products arrive
                // separately through ProcessPurchase, and their IDs are not in the queue.
                apple.RestoreTransactions((result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });

                if (IAPTransactionFinished != null)
                {
                    IAPTransactionFinished(null, IAPTransactionState.Restored);
                }
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);

                if (IAPTransactionFinished != null)
                {
                    IAPTransactionFinished(null, IAPTransactionState.Restored);
                }
            }
        }

        /// <summary>
        /// Handles every transaction the store delivers, whether started by BuyProduct or not.
        /// Unknown IDs are finished at once. Otherwise the receipt is validated locally, and the
        /// purchase is recorded and logged only for a valid receipt of a queued ID. Every path
        /// returns Complete, so the store treats the transaction as finished even when validation
        /// fails.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool isPurchaseValid = true;
            // Read before the ID is removed below; this flag alone decides whether this call does
            // the purchase bookkeeping.
            bool queued = PurchaseQueue.Contains(args.purchasedProduct.definition.id);

            IAPDefinition iap = IAPDefinitions.GetIAPDefinition(args.purchasedProduct.definition.id);

            string validationError = string.Empty;

            // An unknown ID is completed with no validation, event or error, so the store does not
            // deliver it again.
            if (iap == null)
            {
                Debug.Log("Error: Unknown IAP");
                return PurchaseProcessingResult.Complete;
            }

            // Removed before validation, so a purchase with a rejected receipt also leaves the
            // queue.
            if (queued)
            {
                PurchaseQueue.Remove(args.purchasedProduct.definition.id);
            }

            // Checks receipts against the key data from GooglePlayTangle and AppleTangle and
            // against this app's identifier. A receipt that fails these checks throws
            // IAPSecurityException, which the catch below turns into a validation error.
            var CrossPlatform = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            try
            {
                // Reset so that the receipt counts as valid only if Validate returns an entry for
                // this exact product ID.
                isPurchaseValid = false;

                IPurchaseReceipt[] result = CrossPlatform.Validate(args.purchasedProduct.receipt);

                // A receipt may list several purchases; one matching productID is enough.
                foreach (IPurchaseReceipt p in result)
                {
                    if (p.productID == args.purchasedProduct.definition.id)
                    {
                        isPurchaseValid = true;
                    }
                }

                if (!isPurchaseValid)
                {
                    validationError = "Error: Incorrect Receipt.";
                }
            }
            catch (IAPSecurityException e)
            {
                validationError = "Error: Invalid Receipt.\n" + e.Message;
                isPurchaseValid = false;
            }

            if (isPurchaseValid)
            {
                // Bookkeeping happens only for purchases started by BuyProduct. Restored or
                // redelivered transactions skip it and go straight to the event.
                if (queued)
                {
                    Utils.LogEvent("Purchase Actions", "Completed", (string)iap.ID, false, true);

                    // IAPQueue is a comma-terminated list of grants waiting to be handed out.
                    // Buying the same pack twice leaves "id,id,", and each MarkQueuedIAPAsHandled
                    // call moves one entry out.
                    Utils.playerData.IAPQueue += iap.ID + ",";
                    Utils.playerData.PurchaseNumber++;

                    // Saved before the analytics calls, so the pending grant and purchase count
                    // persist even if later logging throws.
                    Utils.Save();

                    Debug.Log("HandleonPurchaseCompleteEvent");

                    Dictionary<string, string> eventData = new Dictionary<string, string>();

                    // Reports 0 when no level is active.
                    int currentLevel = Utils.ActiveLevelNumber == null ? 0 : (int)Utils.ActiveLevelNumber;

                    eventData.Add("Highest Level", Utils.playerSave.GetHighestLevelCompleted().ToString());
                    eventData.Add("Played Time", Utils.GetTotalMinutesPlayed(false));
                    eventData.Add("In-Game Purchase", Utils.InGame ? "1" : "0");
                    eventData.Add("Current Level", currentLevel.ToString());
                    eventData.Add("Diamonds Spent", Utils.GetGroupedIntDiamonds(Utils.playerData.DiamondsSpent).ToString());
                    eventData.Add("Diamonds Total", Utils.GetGroupedIntDiamonds((int)Utils.playerData.Diamonds).ToString());
                    eventData.Add("Purchase Number", Utils.playerData.PurchaseNumber.ToString());

                    Utils.LogEvent("IAP Purchased - " + (string)iap.ID, eventData, true, true);

                    Utils.LogEvent("Purchase History", "IDs", Utils.playerData.IAPsHandled.ToString() + iap.ID, false, true);

                    // Only the first five purchases also log a per-number event, with the number
                    // padded to width 2 by ZeroPadInt. That event reuses the same dictionary, with
                    // "Purchase Number" replaced by the IAP type and survival attempts.
                    if(Utils.playerData.PurchaseNumber <= 5)
                    {
                        eventData.Remove("Purchase Number");

                        eventData.Add("IAP Type", (string)iap.SimpleID);
                        eventData.Add("Survival Attempts", Utils.playerSave.SurvivalAttempts.ToString());

                        Utils.LogEvent("Purchase Number - " + Utils.ZeroPadInt(Utils.playerData.PurchaseNumber, 2), eventData, true, true);   
                    }

                    // A running total of base prices, not the localised amount charged. For
                    // example, 4.99 + 9.99 = 14.98, which Convert.ToInt32 and Math.Round both turn
                    // into 15. Both round halves to even, so 2.5 becomes 2.
                    Utils.playerData.BaseTotalSpend += (double)iap.BasePrice;

                    Utils.LogEvent("Player Spend", "Spend Amount", Utils.GetGroupedIntDollars(System.Convert.ToInt32(Utils.playerData.BaseTotalSpend)).ToString(), false, true);

                    Utils.SetAndLogSpendLevel((int)System.Math.Round(Utils.playerData.BaseTotalSpend, 0));
                }

                // Raised for every valid receipt, queued or not, so restored purchases still reach
                // listeners.
                if (IAPTransactionFinished != null)
                {
                    IAPTransactionFinished(iap, IAPTransactionState.Complete);
                }
            }
            else
            {
                // An invalid or mismatched receipt shows a signature error and grants nothing
                // here, but the transaction is still completed below.
                Utils.shopScreen.ShowError(PurchaseFailureReason.SignatureInvalid);

                Debug.Log("IAP Error: " + validationError);
            }

            // Runs licence setup again after each transaction; the argument is false whenever the
            // store is initialised.
            Utils.SetupIAPLicenses(!IsInitialized());

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Strips the fixed product-ID prefix; an ID without it comes back unchanged.
        /// </summary>
        public string GetSimpleIAPName(string productid)
        {
            return productid.Replace("com.examplestudio.exampleapp.", string.Empty);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Removes one queued copy, so a later delivery of this product is not treated as
            // player-initiated. A user cancellation then returns silently, with no error shown and
            // no analytics.
            PurchaseQueue.Remove(product.definition.id);

            if (failureReason == PurchaseFailureReason.UserCancelled)
            {
                return;
            }

            Utils.shopScreen.ShowError(failureReason);

            Utils.LogEvent("Purchase Actions", "Failed", product.definition.id, false, true);

            Utils.LogEvent("Purchase Failed", "Error", failureReason.ToString(), true, true);

            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                                    product.definition.storeSpecificId, failureReason));
        }

        /// <summary>
        /// Moves one pending grant for the ID from IAPQueue to IAPsHandled and IAPCache and returns
        /// true. Returns false when the ID isn't pending. Matching includes the trailing comma
        /// separator.
        /// </summary>
        public bool MarkQueuedIAPAsHandled(string id)
        {
            if (Utils.playerData.IAPQueue.ToString().Contains(id + ","))
            {
                Utils.playerData.IAPQueue = Utils.CutLastOccurenceFromString(Utils.playerData.IAPQueue.ToString(), id + ",");
                Utils.playerData.IAPsHandled += id + ",";
                Utils.playerData.IAPCache += id + ",";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumables are appended on every call, so repeated entries count repeat purchases.
        /// Non-consumables are kept in step with the store: with no receipt, Replace removes every
        /// "id," entry; with a receipt, the ID is added once if it is missing.
        /// </summary>
        private void UpdatePurchaseLog(string id, bool purchased, bool consumable)
        {
            if (consumable)
            {
                Utils.playerData.IAPsHandled += id + ",";
                Utils.playerData.IAPCache += id + ",";
            }
            else
            {
                if (!purchased)
                {
                    Utils.playerData.IAPsHandled = Utils.playerData.IAPsHandled.ToString().Replace(id + ",", string.Empty);
                    Utils.playerData.IAPCache = Utils.playerData.IAPCache.ToString().Replace(id + ",", string.Empty);
                }
                else
                {
                    if (!Utils.playerData.IAPsHandled.ToString().Contains(id + ","))
                    {
                        Utils.playerData.IAPsHandled += id + ",";
                    }

                    if (!Utils.playerData.IAPCache.ToString().Contains(id + ","))
                    {
                        Utils.playerData.IAPCache += id + ",";
                    }
                }
            }
        }

        /// <summary>
        /// Brings the ownership lists in line with the store's receipts after initialisation. For
        /// example, if RemoveAds has no receipt, its "id," entry is removed from IAPsHandled and
        /// IAPCache; if it has a receipt and isn't listed, it is appended once.
        /// </summary>
        private void ValidateNonConsumables()
        {
            if (IsInitialized())
            {
                string id;

                // Non-Consumables:
                id = IAPDefinitions.IAPs[IAPDefinitions.IAPType.RemoveAds].ID;

                UpdatePurchaseLog(id, m_StoreController.products.WithID(id).hasReceipt, false);

                id = IAPDefinitions.IAPs[IAPDefinitions.IAPType.Jeweller].ID;

                UpdatePurchaseLog(id, m_StoreController.products.WithID(id).hasReceipt, false);

                id = IAPDefinitions.IAPs[IAPDefinitions.IAPType.Special1].ID;

                UpdatePurchaseLog(id, m_StoreController.products.WithID(id).hasReceipt, false);

                id = IAPDefinitions.IAPs[IAPDefinitions.IAPType.Special2].ID;

                UpdatePurchaseLog(id, m_StoreController.products.WithID(id).hasReceipt, false);

                id = IAPDefinitions.IAPs[IAPDefinitions.IAPType.Castle1].ID;

                UpdatePurchaseLog(id, m_StoreController.products.WithID(id).hasReceipt, false);

                id = IAPDefinitions.IAPs[IAPDefinitions.IAPType.Castle2].ID;

                UpdatePurchaseLog(id, m_StoreController.products.WithID(id).hasReceipt, false);

                id = IAPDefinitions.IAPs[IAPDefinitions.IAPType.Castle3].ID;

                UpdatePurchaseLog(id, m_StoreController.products.WithID(id).hasReceipt, false);
            }
        }
    }
}
