/*
 * The game's store on Unity IAP. Start declares the products: remove ads (non-consumable) and the
 * 200, 500 and 1000 coin packs (consumable). A processed purchase adds the coins through the
 * GameController, or saves adsRemoved and sets the canvases up again; a failed one is logged.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Registers itself with Unity IAP in Start. Buying, restoring and prices all wait for
/// OnInitialized to store the controller and the extensions.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// The same ids declare the products in Start and match them in ProcessPurchase.
    /// </summary>
    public static string kProductIDRemoveAds = "remove_ads";
    public static string kProductIDCoins200 = "coins_200";
    public static string kProductIDCoins500 = "coins_500";
    public static string kProductIDCoins1000 = "coins_1000";

    /// <summary>
    /// Both stay null until OnInitialized, and IsInitialized requires both.
    /// </summary>
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Found once in Start. ProcessPurchase needs it for every known product.
    /// </summary>
    private GameController gameController;

    void Start()
    {
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }

        // Initialization does not finish here: the result arrives later through OnInitialized or
        // OnInitializeFailed.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kProductIDRemoveAds, ProductType.NonConsumable);
        builder.AddProduct(kProductIDCoins200, ProductType.Consumable);
        builder.AddProduct(kProductIDCoins500, ProductType.Consumable);
        builder.AddProduct(kProductIDCoins1000, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public string Get200CoinsPrice()
    {
        return GetPrice(kProductIDCoins200, "200 Coins");
    }

    public string Get500CoinsPrice()
    {
        return GetPrice(kProductIDCoins500, "500 Coins");
    }

    public string Get1000CoinsPrice()
    {
        return GetPrice(kProductIDCoins1000, "1000 Coins");
    }

    // The store's localized price, or the plain text while the store isn't ready.
    string GetPrice(string productId, string plainText)
    {
        // If the store is not ready or has no such product, the plain text is shown, for example
        // "200 Coins".
        Product product = IsInitialized() ? m_StoreController.products.WithID(productId) : null;
        return product != null ? product.metadata.localizedPriceString : plainText;
    }

    public void Buy200Coins()
    {
        BuyProductID(kProductIDCoins200);
    }

    public void Buy500Coins()
    {
        BuyProductID(kProductIDCoins500);
    }

    public void Buy1000Coins()
    {
        BuyProductID(kProductIDCoins1000);
    }

    public void BuyRemoveAds()
    {
        BuyProductID(kProductIDRemoveAds);
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                Debug.Log("Purchasing product: " + productId);
                // This only starts the purchase; the outcome comes back through ProcessPurchase or
                // OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // What the store restores comes back through ProcessPurchase.
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        Action<bool> restored = (result) => Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
        // iPhone and macOS restore through Apple's extension, and every other platform goes
        // through the Google Play extension.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(restored);
        }
        else
        {
            m_StoreExtensionProvider.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(restored);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The comparison is ordinal, so an id must match exactly, case included.
        string id = args.purchasedProduct.definition.id;
        if (String.Equals(id, kProductIDCoins200, StringComparison.Ordinal))
        {
            gameController.AddCoins(200);
        }
        else if (String.Equals(id, kProductIDCoins500, StringComparison.Ordinal))
        {
            gameController.AddCoins(500);
        }
        else if (String.Equals(id, kProductIDCoins1000, StringComparison.Ordinal))
        {
            gameController.AddCoins(1000);
        }
        else if (String.Equals(id, kProductIDRemoveAds, StringComparison.Ordinal))
        {
            // The flag is stored before SetUpCanvases runs, so it is already saved when the
            // canvases are set up again.
            PlayerPrefsX.SetBool("adsRemoved", true);
            gameController.SetUpCanvases();
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", id));
        }
        // Complete is returned for every product, unknown ones too, which tells Unity IAP to
        // finish the transaction instead of sending it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Only logged; no coins or flags change.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.id, failureReason));
    }
}
