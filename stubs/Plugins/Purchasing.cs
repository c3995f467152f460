// Stand-in for Unity IAP (a billing service, not rebuilt; it answers unpaid). Initialize calls
// OnInitialized on the next frame with a controller holding the registered products, none owned,
// no receipt. InitiatePurchase answers OnPurchaseFailed(PaymentDeclined) on the next frame, unless
// a test's own call (StandIn.Store.MarkPaid) has marked that product paid: then ProcessPurchase
// gets a receipt the validator accepts, and a non-consumable keeps it. The Tangle classes return
// placeholder bytes: there is no key here and nothing is decoded.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2,
    }

    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0,
        ExistingPurchasePending = 1,
        ProductUnavailable = 2,
        SignatureInvalid = 3,
        UserCancelled = 4,
        PaymentDeclined = 5,
        DuplicateTransaction = 6,
        Unknown = 7,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// Both modules are ignored and each call gives a fresh, empty builder, whereas Unity IAP's
        /// builder takes its store from the module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Empty unless a test sets a price, whereas Unity IAP fills it with the price the store
        /// reports.
        /// </summary>
        public string localizedPriceString { get; internal set; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true here, whatever the store holds; in Unity IAP it is false for a product the
        /// store did not return.
        /// </summary>
        public bool availableToPurchase
        {
            get { return true; }
        }
        public string receipt { get; internal set; }
        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> products = new List<Product>();

        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandIn.Store.Initialize(listener, builder);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class InvalidBundleIdException : IAPSecurityException
    {
        public InvalidBundleIdException() : base("The receipt is for another application.")
        {
        }
    }

    public class CrossPlatformValidator
    {
        private readonly string appBundleId;

        /// <summary>
        /// The Google key and the Apple certificate are ignored, so no signature is checked:
        /// Validate only parses the JSON receipt and compares its packageName, whereas Unity IAP's
        /// validator verifies the receipt's signature with them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.appBundleId = appBundleId;
        }

        private sealed class Receipt : IPurchaseReceipt
        {
            public string productID { get; set; }
        }

        /// <summary>Reads the store's receipt; one it can't read, or one for another app, throws.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(unityIAPReceipt))
                {
                    JsonElement root = document.RootElement;
                    using (JsonDocument payload = JsonDocument.Parse(root.GetProperty("Payload").GetString()))
                    {
                        if (payload.RootElement.GetProperty("packageName").GetString() != appBundleId)
                            throw new InvalidBundleIdException();
                        return new IPurchaseReceipt[]
                        {
                            new Receipt
                            {
                                productID = payload.RootElement.GetProperty("productId").GetString(),
                            },
                        };
                    }
                }
            }
            catch (IAPSecurityException)
            {
                throw;
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is ArgumentNullException)
            {
                throw new IAPSecurityException("The receipt could not be read.");
            }
        }
    }

    /// <summary>Generated by Unity IAP's obfuscator in a real build; here a placeholder with no key.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>Generated by Unity IAP's obfuscator in a real build; here a placeholder with no certificate.</summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}

namespace StandIn
{
    using UnityEngine;
    using UnityEngine.Purchasing;

    /// <summary>The store's side of the IAP stand-in. Only a test's own call marks a product paid.</summary>
    public static class Store
    {
        private sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;

            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                Engine.Record("store", "purchase " + product.definition.id);
                Engine.nextFrame.Add(() => Answer(this, product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>
            /// Answers true on the next frame without replaying anything; in Unity IAP, Apple's
            /// restore calls ProcessPurchase for each product the user already owns before the
            /// callback.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.Record("store", "restore transactions");
                Engine.nextFrame.Add(() => callback(true));
            }
        }

        private static readonly HashSet<string> paid = new HashSet<string>();
        private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        private static int transactions;

        static Store()
        {
            Engine.Resetting += () =>
            {
                paid.Clear();
                prices.Clear();
                FailInitialization = false;
            };
        }

        /// <summary>When set, the next Initialize answers OnInitializeFailed.</summary>
        public static bool FailInitialization { get; set; }

        /// <summary>The next purchase of this product is paid.</summary>
        public static void MarkPaid(string productId)
        {
            paid.Add(productId);
        }

        /// <summary>The price the store shows for a product; none is shown unless set.</summary>
        public static void SetPrice(string productId, string localizedPrice)
        {
            prices[productId] = localizedPrice;
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Engine.Record("store", "initialize");
            Controller controller = new Controller { listener = listener };
            foreach (ProductDefinition definition in builder.definitions)
            {
                Product product = new Product(definition);
                if (prices.TryGetValue(definition.id, out string price))
                    product.metadata.localizedPriceString = price;
                controller.products.products.Add(product);
            }
            Engine.nextFrame.Add(() =>
            {
                if (FailInitialization)
                    listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                else
                    listener.OnInitialized(controller, controller);
            });
        }

        private static void Answer(Controller controller, Product product)
        {
            if (!paid.Remove(product.definition.id))
            {
                Engine.Record("store", "declined " + product.definition.id);
                controller.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            transactions++;
            Dictionary<string, string> payload = new Dictionary<string, string>
            {
                { "packageName", Application.identifier },
                { "productId", product.definition.id },
            };
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "StandIn" },
                { "TransactionID", "T" + transactions },
                { "Payload", JsonSerializer.Serialize(payload) },
            });
            Engine.Record("store", "paid " + product.definition.id);
            // The returned result is ignored, so Pending changes nothing here; Unity IAP keeps a
            // pending purchase and delivers it again until ConfirmPendingPurchase is called.
            controller.listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (product.definition.type == ProductType.Consumable)
                product.receipt = null;
        }
    }
}
