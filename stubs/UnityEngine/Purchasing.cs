// Stand-in for the engine's in-app purchasing service (the store). Products are those the builder
// adds, priced from a catalogue file; every purchase answers unpaid. See README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get { return id; } }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>When set, the next purchase pays. Only a test sets it; the store otherwise answers unpaid.</summary>
        public static bool PayNextPurchase;

        /// <summary>The catalogue of prices: STORE_CATALOGUE_FILE, else Resources/StoreCatalogue.json beside the game;
        /// a JSON object from product code (the product id's last part) to price text.</summary>
        static Dictionary<string, string> Catalogue()
        {
            var file = Environment.GetEnvironmentVariable("STORE_CATALOGUE_FILE");
            if (string.IsNullOrEmpty(file)) file = Path.Combine(AppContext.BaseDirectory, "Resources", "StoreCatalogue.json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var prices = Catalogue();
            var store = new Store(listener);
            foreach (var d in builder.products)
            {
                bool priced = prices.TryGetValue(d.id.Substring(d.id.LastIndexOf('.') + 1), out var price);
                store.products.all.Add(new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedPriceString = priced ? price : string.Empty },
                    availableToPurchase = priced,
                });
            }
            // Initialization answers within this call and never through OnInitializeFailed,
            // whereas Unity's store answers later, asynchronously, and can fail.
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }
            /// <summary>
            /// Every extension is null here, so GetExtension&lt;IAppleExtensions&gt;() gives
            /// nothing to call RestoreTransactions on, whereas Unity's Apple store returns its
            /// Apple extensions.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension { return default(T); }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase of " + product.definition.id + (PayNextPurchase ? " paid" : " not paid"));
                if (PayNextPurchase)
                {
                    PayNextPurchase = false;
                    // The listener's answer is ignored and nothing calls back later, so a Pending
                    // result ends the purchase as Complete would, whereas Unity keeps a pending
                    // purchase open until the game confirms it.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
