// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers every purchase as unpaid unless a test pays.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true here; in Unity IAP it depends on whether the store offers the product.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) => list.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<(string id, ProductType type)> products = new List<(string, ProductType)>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add((id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        static bool pay;
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        /// <summary>Test switch: true = the store takes the payment (ProcessPurchase), false = PaymentDeclined.</summary>
        public static void PayForTests(bool paid) { pay = paid; }
        /// <summary>Host setting: the localized price shown for a product ("" when unset).</summary>
        public static void SetPrice(string id, string localizedPrice) { prices[id] = localizedPrice; }
        public static void Reset() { pay = false; prices.Clear(); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var (id, type) in builder.products)
            {
                var product = new Product();
                product.definition.id = id;
                product.definition.type = type;
                product.metadata.localizedPriceString = prices.TryGetValue(id, out var price) ? price : "";
                store.products.list.Add(product);
            }
            Engine.Post(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

            public void InitiatePurchase(Product product)
            {
                if (product == null) { Debug.LogWarning("Unable to purchase an unknown product"); return; }
                // The PurchaseProcessingResult that ProcessPurchase returns is discarded: Pending
                // holds no transaction open, and this controller has no ConfirmPendingPurchase,
                // unlike Unity IAP's.
                if (pay) Engine.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
                else Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}
