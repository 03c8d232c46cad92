/*
 * Sets up Unity IAP with four consumable coin packs and credits coins when the store confirms a
 * purchase. Start requests initialisation only while no store controller is held, and
 * OnInitialized stores the controller and extension provider in static fields. BuyProductID starts
 * an asynchronous purchase. ProcessPurchase later matches the product id, adds the coins, sets
 * ShowAdds to false, refreshes the shop labels and saves. Status and failure messages are routed
 * to a LackOfMoneyShower found in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPController : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so an IAPController created in a later scene reuses an already initialised store
    /// rather than initialising again.
    /// </summary>
    static IStoreController m_StoreController;
    static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Reassigned on every Start, and every warning is sent through it without a null check, so
    /// each scene with this component needs a LackOfMoneyShower.
    /// </summary>
    static LackOfMoneyShower warningShower;

    /// <summary>
    /// ProcessPurchase compares incoming ids to these strings ordinally, so they must match the
    /// registered product ids exactly, including case.
    /// </summary>
    public static string Coins300ID = "com.telsario.myamlya.300coins";
    public static string Coins700ID = "com.telsario.myamlya.700coins";
    public static string Coins1100ID = "com.telsario.myamlya.1100coins";
    public static string Coins2000ID = "com.telsario.myamlya.2000coins";

    void Start()
    {
        warningShower = FindObjectOfType<LackOfMoneyShower>();
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Returns early so a repeated call does not start a second initialisation.
        if (IsInitialized())
        {
            return;
        }

        AddProductsAndInit();
    }

    void AddProductsAndInit()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    builder.AddProduct(Coins300ID, ProductType.Consumable);
    builder.AddProduct(Coins700ID, ProductType.Consumable);
    builder.AddProduct(Coins1100ID, ProductType.Consumable);
    builder.AddProduct(Coins2000ID, ProductType.Consumable);

    builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

    // Asynchronous: the outcome arrives later at OnInitialized or OnInitializeFailed on this
    // instance.
    UnityPurchasing.Initialize(this, builder);
    }

    bool IsInitialized()
    {
        // Both values are assigned together in OnInitialized, so either one being null means
        // initialisation has not succeeded.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void Buy300()
    {
        BuyProductID(Coins300ID);
    }

    public void Buy700()
    {
        BuyProductID(Coins700ID);
    }

    public void Buy1100()
    {
        BuyProductID(Coins1100ID);
    }

    public void Buy2000()
    {
        BuyProductID(Coins2000ID);
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID returns null for an id that was not registered, and the next check handles
            // that case.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                // Shown before the purchase starts. The result arrives later through
                // ProcessPurchase or OnPurchaseFailed.
                warningShower.ShowWarning(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }

            else
            {
                warningShower.ShowWarning("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }

        else
        {
            warningShower.ShowWarning("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        warningShower.ShowWarning("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// The four ifs are independent, but the ids differ, so at most one matches. For example, the
    /// 700 pack adds 700 coins and turns ads off. An unrecognised id credits nothing but still
    /// reaches the Complete return.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, Coins300ID, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerData.instance.Currency += 300;
            PlayerData.instance.ShowAdds = false;
            // Assumes a BuyController exists in the scene that is loaded when the store callback
            // arrives.
            FindObjectOfType<BuyController>().ShowAtUI();
            PlayerData.instance.SaveToCloudAndDevice();
        }

        if (String.Equals(args.purchasedProduct.definition.id, Coins700ID, StringComparison.Ordinal))
        {
            PlayerData.instance.Currency += 700;
            PlayerData.instance.ShowAdds = false;
            FindObjectOfType<BuyController>().ShowAtUI();
            PlayerData.instance.SaveToCloudAndDevice();
        }

        if (String.Equals(args.purchasedProduct.definition.id, Coins1100ID, StringComparison.Ordinal))
        {
            PlayerData.instance.Currency += 1100;
            PlayerData.instance.ShowAdds = false;
            FindObjectOfType<BuyController>().ShowAtUI();
            PlayerData.instance.SaveToCloudAndDevice();
        }

        if (String.Equals(args.purchasedProduct.definition.id, Coins2000ID, StringComparison.Ordinal))
        {
            PlayerData.instance.Currency += 2000;
            PlayerData.instance.ShowAdds = false;
            FindObjectOfType<BuyController>().ShowAtUI();
            PlayerData.instance.SaveToCloudAndDevice();
        }

        // Complete tells the store the consumable is finished and will not be delivered again, so
        // the coins are credited and saved before returning.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Reports the store-specific id, not the generic definition id used in ProcessPurchase.
        warningShower.ShowWarning(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

    }
}
