using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Registers four products with Unity IAP and grants their rewards when a purchase is processed.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager instance;
    public static string coinPackSmall_Consumable = "com.taldalia.omino.coinpack_small";
    public static string coinPackLarge_Consumable = "com.taldalia.omino.coinpack_large";
    public static string doubleCoins_NonConsumable = "com.taldalia.omino.doublecoins";
    public static string noAds_NonConsumable = "com.taldalia.omino.noads";

    /// <summary>
    /// These are static, so a replacement instance still sees an existing store connection, and
    /// Awake skips initializing again.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private string priceString;
    private decimal price;
    private string currency;

    // Use this for initialization
    void Awake()
    {
        if (instance == null)
        {

            //if not, set instance to this
            instance = this;

            //Sets this to not be destroyed when reloading scene
            DontDestroyOnLoad(gameObject);
        }

        //If instance already exists and it's not this:
        else if (instance != this)
        {
            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of an IAPManager.
            Destroy(gameObject);
            // Returning keeps the copy being destroyed from starting a second purchasing
            // initialization.
            return;
        }

        // This stays null until OnInitialized arrives asynchronously.
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add the consumable products to sell by way of their identifiers.
        builder.AddProduct(coinPackSmall_Consumable, ProductType.Consumable);
        builder.AddProduct(coinPackLarge_Consumable, ProductType.Consumable);
        // Continue adding the non-consumable products.
        builder.AddProduct(doubleCoins_NonConsumable, ProductType.NonConsumable);
        builder.AddProduct(noAds_NonConsumable, ProductType.NonConsumable);
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuySmallCoinPack()
    {
        BuyProductID(coinPackSmall_Consumable);
    }

    public void BuyLargeCoinPack()
    {
        BuyProductID(coinPackLarge_Consumable);
    }

    public void BuyDoubleCoins()
    {
        BuyProductID(doubleCoins_NonConsumable);
    }

    public void BuyNoAds()
    {
        BuyProductID(noAds_NonConsumable);
    }

    /// <summary>
    /// Does nothing when purchasing isn't initialized or the product is unavailable, and no failure
    /// popup is shown.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
        }
    }

    // Called when Unity IAP has successfully initialized
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    // Called when Unity IAP encounters an unrecoverable initialization error.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    // Called when a purchase completes
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison, so product ids must match exactly, including case.
        if (string.Equals(args.purchasedProduct.definition.id, coinPackSmall_Consumable, System.StringComparison.Ordinal))
        {
            GameManager.instance.LoadSmallCoinPack();
            MenuController.instance.OpenPopupSuccess();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, coinPackLarge_Consumable, System.StringComparison.Ordinal))
        {
            GameManager.instance.LoadLargeCoinPack();
            MenuController.instance.OpenPopupSuccess();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, doubleCoins_NonConsumable, System.StringComparison.Ordinal))
        {
            GameManager.instance.doubleCoins = true;
            SaveLoadManager.SetPlayerInfo();
            // The reward is granted either way. The success popup appears only when the store
            // product has no receipt.
            if (!m_StoreController.products.WithID(doubleCoins_NonConsumable).hasReceipt)
            {
                MenuController.instance.OpenPopupSuccess();
            }
        }
        else if (string.Equals(args.purchasedProduct.definition.id, noAds_NonConsumable, System.StringComparison.Ordinal))
        {
            GameManager.instance.showAds = false;
            SaveLoadManager.SetPlayerInfo();
            AdManager.instance.RemoveAds();
            if (!m_StoreController.products.WithID(noAds_NonConsumable).hasReceipt)
            {
                MenuController.instance.OpenPopupSuccess();
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch.
        return PurchaseProcessingResult.Complete;
    }


    // Called when a purchase fails.
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        MenuController.instance.OpenPopupFailure();
    }

    public string GetProductPrice(string productID)
    {
        if (IsInitialized())
        {
            // USD uses the store's localized string. Other currencies show the number plus the ISO
            // code, e.g. 4.99 and EUR become "4.99 EUR". decimal.ToString follows the current
            // culture, so this may read "4,99 EUR".
            if (m_StoreController.products.WithID(productID).metadata.isoCurrencyCode == "USD")
            {
                priceString = m_StoreController.products.WithID(productID).metadata.localizedPriceString;
            }
            else
            {
                price = m_StoreController.products.WithID(productID).metadata.localizedPrice;
                currency = m_StoreController.products.WithID(productID).metadata.isoCurrencyCode;
                priceString = price.ToString() + " " + currency;
            }
            return priceString;
        }
        else
        {
            // Callers must handle null before initialization finishes.
            return null;
        }

    }

    /// <summary>
    /// Before initialization this returns false, the same as not owned.
    /// </summary>
    public bool CheckPurchase(string productID)
    {
        if (IsInitialized())
        {
            return m_StoreController.products.WithID(productID).hasReceipt;
        }

        return false;
    }
}
