// Stand-in for Unity IAP (the store's billing): products priced from a list, purchases declined unless a test pays.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PaymentDeclined, UserCancelled, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
            return this;
        }
    }

    public class ProductDefinition { public string id; public ProductType type; }
    public class ProductMetadata { public string localizedPriceString; public decimal localizedPrice; public string isoCurrencyCode; }

    public class Product
    {
        public ProductDefinition definition;
        /// <summary>
        /// Every product reports it can be bought here, unlike Unity IAP, where a product the store
        /// does not offer is unavailable.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => UnityPurchasing.receipts.Contains(definition.id);
        // Looked up live, so a test may change the price list.
        public ProductMetadata metadata => UnityPurchasing.prices.TryGetValue(definition.id, out var m) ? m : new ProductMetadata();
    }

    public class ProductCollection
    {
        internal List<Product> list;
        public Product WithID(string id) => list.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs { public Product purchasedProduct; }

    class StoreController : IStoreController, IExtensionProvider
    {
        internal IStoreListener listener;
        public ProductCollection products { get; internal set; }

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.pay) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
            // The PurchaseProcessingResult returned here is ignored, so Pending ends the purchase
            // at once, unlike Unity IAP, which keeps a pending purchase open until it is
            // confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            if (product.definition.type != ProductType.Consumable) UnityPurchasing.receipts.Add(product.definition.id);
        }
    }

    public static class UnityPurchasing
    {
        internal static readonly Dictionary<string, ProductMetadata> prices = new Dictionary<string, ProductMetadata>();
        internal static readonly HashSet<string> receipts = new HashSet<string>();
        internal static bool pay;

        // The store's price list, given by the example.
        public static void SetPrice(string id, string localizedPriceString, decimal price, string isoCurrencyCode) =>
            prices[id] = new ProductMetadata { localizedPriceString = localizedPriceString, localizedPrice = price, isoCurrencyCode = isoCurrencyCode };

        // Only a test's own call makes the store pay; it answers unpaid otherwise.
        public static void PayForTests(bool pay) => UnityPurchasing.pay = pay;

        // For tests: unpaid again, no receipts (prices stay).
        public static void Reset() { pay = false; receipts.Clear(); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController { listener = listener, products = new ProductCollection { list = builder.products } };
            // OnInitialized runs at once inside Initialize, and OnInitializeFailed is never
            // called, while Unity IAP answers later, once the store replies.
            listener.OnInitialized(controller, controller);
        }
    }
}
