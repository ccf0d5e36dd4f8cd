/*
 * Acts as the game's store in tests, and it always pays. InitiatePurchase hands the product
 * straight to the listener's ProcessPurchase, and RestoreTransactions reports remove_ads as bought
 * before calling back with success. One object serves as controller, extension provider and both
 * platform extensions, so GetExtension just casts itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

// A paid store, for tests alone: every purchase goes through and a restore brings back remove ads.
class PaidStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
{
    readonly IStoreListener listener;

    /// <summary>
    /// The four product IDs carry euro-formatted prices, so a test can tell this store's prices
    /// from the default dollar ones.
    /// </summary>
    public ProductCollection products { get; } = new ProductCollection(new List<Product>
    {
        new Product("remove_ads", ProductType.NonConsumable, "1,99 €"),
        new Product("coins_200", ProductType.Consumable, "0,99 €"),
        new Product("coins_500", ProductType.Consumable, "1,99 €"),
        new Product("coins_1000", ProductType.Consumable, "2,99 €")
    });

    public PaidStore(IStoreListener listener)
    {
        this.listener = listener;
    }

    public void InitiatePurchase(Product product)
    {
        listener.ProcessPurchase(new PurchaseEventArgs(product));
    }

    public T GetExtension<T>() where T : IStoreExtension => (T)(IStoreExtension)this;

    public void RestoreTransactions(Action<bool> callback)
    {
        listener.ProcessPurchase(new PurchaseEventArgs(products.WithID("remove_ads")));
        callback(true);
    }
}
