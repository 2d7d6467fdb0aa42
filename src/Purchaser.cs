/*
 * Wraps Unity IAP for four products: three consumable flying-cat packs and one non-consumable
 * unlimited-lives unlock. Start registers the products and begins initialization, and the store
 * then calls OnInitialized, which stores the controller and extension provider in static fields
 * shared by every instance. The buy methods start an asynchronous purchase whose outcome comes
 * back through ProcessPurchase, which grants the item to the saved profile, or through
 * OnPurchaseFailed. Both callbacks report to Analytics, and ProcessPurchase also toggles the menu
 * confirmation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public static string kProductIDFlyingCatOne = "lanvara.flyingcats.one";
    public static string kProductIDFlyingCatFive = "lanvara.flyingcats.five";
    public static string kProductIDFlyingCatTen = "lanvara.flyingcats.ten";
    public static string kProductIDUnlimitedLives = "lanvara.unlimited.lives";

    /// <summary>
    /// Static, so a store connection made by one instance serves every later instance and the
    /// static HasUnlimitedLivesPaid.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    void Start()
    {
        // Skips initialization when an earlier instance already holds a controller.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Returns early once connected, so repeated calls do not register the products again.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kProductIDFlyingCatOne, ProductType.Consumable);
        builder.AddProduct(kProductIDFlyingCatFive, ProductType.Consumable);
        builder.AddProduct(kProductIDFlyingCatTen, ProductType.Consumable);
        builder.AddProduct(kProductIDUnlimitedLives, ProductType.NonConsumable);

        // Initialization is asynchronous: this returns at once, and the result arrives through
        // OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both fields must be set; OnInitialized assigns them together.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuySinglePack ()
    {
        BuyProductID(kProductIDFlyingCatOne);
    }

    public void BuyFivePack ()
    {
        BuyProductID(kProductIDFlyingCatFive);
    }

    public void BuyTenPack ()
    {
        BuyProductID(kProductIDFlyingCatTen);
    }

    public void BuyUnlimitedLives ()
    {
        BuyProductID(kProductIDUnlimitedLives);
    }

    /// <summary>
    /// Starts a purchase only when the store is initialized and the product exists and is
    /// available; in every other case it just logs and nothing is bought.
    /// </summary>
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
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

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is attempted only on iOS and macOS players, and the callback only logs the
        // result.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public static bool HasUnlimitedLivesPaid()
    {
        // Until OnInitialized has stored a controller, this calls Start on a new instance, which
        // requests initialization, and answers false.
        if (m_StoreController == null)
        {
            new Purchaser().Start();
            return false;
        }
        Product unlimtedLives = m_StoreController.products.WithID(kProductIDUnlimitedLives);
        // Returns true only when the product exists and carries a receipt.
        return (unlimtedLives != null && unlimtedLives.hasReceipt);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // A failure is only logged; the static fields stay null, so later buys and restores log
        // that the store is not initialized.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Product ids are compared ordinally. Each matching branch loads the profile, applies the
        // grant and saves it: 1, 5 or 10 flying cats, or the unlimited-lives flag.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDFlyingCatOne, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            var data = ProfileController.LoadData();
            data.AddFlyingCats(1);
            ProfileController.SaveData(data);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDFlyingCatFive, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            var data = ProfileController.LoadData();
            data.AddFlyingCats(5);
            ProfileController.SaveData(data);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDFlyingCatTen, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            var data = ProfileController.LoadData();
            data.AddFlyingCats(10);
            ProfileController.SaveData(data);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDUnlimitedLives, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            var data = ProfileController.LoadData();
            data.ActiveUnlimitedLives();
            ProfileController.SaveData(data);
        }
        else
        {
            // An unknown id grants nothing but still reaches the confirmation and analytics below.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Needs an object tagged SceneManager that has a MenuManager in the current scene.
        GameObject
            .FindGameObjectWithTag("SceneManager")
            .GetComponent<MenuManager>()
            .ToggleConfirmation();

        // The profile is reloaded after the save, so these statistics already include the grant.
        var dataAfter = ProfileController.LoadData();
        string eventName = "purchaseSuccess";
        Dictionary<string,object> dict = new Dictionary<string, object>();
        dict.Add("product", args.purchasedProduct.definition.id);
        dict.Add("hasUnlimitedLivesBefore", dataAfter.HasUnlimitedLives);
        dict.Add("lives", dataAfter.LivesRemaining);
        dict.Add("flyingCats", dataAfter.FlyingCatsAvailable);
        dict.Add("stagesOnProfile", dataAfter.MyProgress.Keys.Count);
        Analytics.CustomEvent(eventName, dict);
        Analytics.Transaction(
            args.purchasedProduct.definition.id,
            args.purchasedProduct.metadata.localizedPrice,
            args.purchasedProduct.metadata.isoCurrencyCode,
            args.purchasedProduct.receipt,
            null
            );

        // Returning Complete tells the store this transaction is finished, so it is not delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // The log and the event use the store-specific id, not the product id that ProcessPurchase
        // matches on.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // The profile is only read for statistics; nothing is granted or saved on failure.
        var data = ProfileController.LoadData();
        string eventName = "purchaseFail";
        Dictionary<string,object> dict = new Dictionary<string, object>();
        dict.Add("product", product.definition.storeSpecificId);
        dict.Add("reason", failureReason);
        dict.Add("hasUnlimitedLivesBefore", data.HasUnlimitedLives);
        dict.Add("lives", data.LivesRemaining);
        dict.Add("flyingCats", data.FlyingCatsAvailable);
        dict.Add("stagesOnProfile", data.MyProgress.Keys.Count);
        Analytics.CustomEvent(eventName, dict);
    }

}
