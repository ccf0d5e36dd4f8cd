/*
 * Stand-in for Unity IAP (no billing service): the store knows the game's products with the prices
 * of its own list and answers unpaid: every purchase fails and a restore finds nothing.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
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

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id;

        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;

        public ProductMetadata metadata;

        public Product(string id, ProductType type, string price)
        {
            definition = new ProductDefinition { id = id, type = type };
            metadata = new ProductMetadata { localizedPriceString = price };
        }
    }

    public class ProductCollection
    {
        List<Product> all;

        public ProductCollection(List<Product> products)
        {
            all = products;
        }

        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored in this stub, while Unity's builder takes its
        /// configuration from it.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // The store's own price list; a product it doesn't list isn't sold.
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>
        {
            ["remove_ads"] = "$1.99",
            ["coins_200"] = "$0.99",
            ["coins_500"] = "$1.99",
            ["coins_1000"] = "$2.99"
        };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                // Products missing from the price list are dropped, so WithID gives null for them;
                // Unity IAP keeps every configured product and marks the ones the store can't find
                // as unavailable instead.
                if (prices.TryGetValue(definition.id, out string price))
                {
                    products.Add(new Product(definition.id, definition.type, price));
                }
            }
            Store store = new Store { listener = listener, products = new ProductCollection(products) };
            // The listener hears OnInitialized before Initialize returns, whereas Unity IAP
            // reports the outcome later through the listener.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            public IStoreListener listener;

            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                Console.WriteLine($"[store] {product.definition.id}: payment declined");
                // The failure reaches the listener before InitiatePurchase returns; in Unity IAP
                // it arrives later, after the store's purchase flow.
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(IStoreExtension)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                Console.WriteLine("[store] restore: nothing was bought");
                callback(true);
            }
        }
    }
}
