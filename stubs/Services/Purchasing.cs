// Stand-in for Unity IAP (UnityEngine.Purchasing): no store; products are offered but every
// purchase answers unpaid (OnPurchaseFailed, PaymentDeclined).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }

        public ProductDefinition(string id) { this.id = id; storeSpecificId = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; }

        /// <summary>
        /// Every product is marked available here, while in Unity IAP this is true only for
        /// products the store returned as purchasable.
        /// </summary>
        public Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        readonly List<Product> list;

        public ProductCollection(List<Product> list) { this.list = list; }

        public Product WithID(string id) => list.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        class Config : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key) { }
        }

        readonly Config config = new Config();
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration => (T)(object)config;
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        // Initializes at once: the listener gets a controller holding the builder's products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            store.products = new ProductCollection(builder.products.ConvertAll(d => new Product(d)));
            // OnInitialized runs before Initialize returns here, while Unity IAP calls it later,
            // once the store has answered.
            listener.OnInitialized(store, store);
        }
    }
}
