/*
 * Registers three consumable booster products with Unity IAP for Google Play and handles the
 * store's callbacks. InitializeIAP must run first, because OnInitialized stores the controller
 * that ShopPurchaseManager reads before it shows prices or starts a purchase. On a purchase, the
 * receipt is parsed and sent to PlayFab for validation. On success, the matching booster flag is
 * set on PlayFabData.SERVERDATA and the shop panels are redrawn. Initialization, purchase and
 * validation failures are only logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;

public class ShopPurchaseListener : IStoreListener
{
    /// <summary>
    /// Stays null until OnInitialized runs, and stays null if initialization fails, so callers
    /// check it before using the store.
    /// </summary>
    public IStoreController m_StoreController;

    GameObject errorDialog;
    Text errorDescription;

    /// <summary>
    /// These IDs are registered with the store and later compared with storeSpecificId, so they
    /// must match the product IDs set up on Google Play.
    /// </summary>
    public string boosterPremiumCoinLevel1 = "booster.premiumcoin.level1";
    public string boosterPremiumCoinLevel2 = "booster.premiumcoin.level2";
    public string boosterPremiumCoinLevel3 = "booster.premiumcoin.level3";

    public ShopPurchaseListener(GameObject errorDialog, Text errorDesc)
    {
        this.errorDialog = errorDialog;
        this.errorDescription = errorDesc;
    }

    public void InitializeIAP()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(AppStore.GooglePlay));

        builder.AddProduct(boosterPremiumCoinLevel1, ProductType.Consumable);
        builder.AddProduct(boosterPremiumCoinLevel2, ProductType.Consumable);
        builder.AddProduct(boosterPremiumCoinLevel3, ProductType.Consumable);

        // Initialization is asynchronous. Its result arrives later in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Each early return reports Complete, so Unity IAP treats the transaction as finished and
        // grants nothing.
        if (m_StoreController == null)
        {
            return PurchaseProcessingResult.Complete;
        }

        if (e.purchasedProduct == null)
        {
            Debug.LogWarning("Attempted to process purchase with unknown product. Ignoring");
            return PurchaseProcessingResult.Complete;
        }

        if (string.IsNullOrEmpty(e.purchasedProduct.receipt))
        {
            Debug.LogWarning("Attempted to process purchase with no receipt: Ignoring");
            return PurchaseProcessingResult.Complete;
        }

        // Parse Google json receipt data into class.
        GooglePurchase googleReceipt = GooglePurchase.FromJson(e.purchasedProduct.receipt);

        // The price is sent in hundredths and the fraction is cut off, so a localizedPrice of 1.99
        // becomes 199.
        var request = new ValidateGooglePlayPurchaseRequest()
        {
            // Pass in currency code in ISO format
            CurrencyCode = e.purchasedProduct.metadata.isoCurrencyCode,
            // Convert and set Purchase price
            PurchasePrice = (uint)(e.purchasedProduct.metadata.localizedPrice * 100),
            // Pass in the receipt
            ReceiptJson = googleReceipt.PayloadData.json,
            // Pass in the signature
            Signature = googleReceipt.PayloadData.signature
        };

        // The booster flag is set only inside this success callback, after PlayFab has answered.
        PlayFabClientAPI.ValidateGooglePlayPurchase(request, result =>
        {
            // Activate booster.
            if (e.purchasedProduct.definition.storeSpecificId == boosterPremiumCoinLevel1)
            {
                PlayFabData.SERVERDATA.premiumCoinBoosterLevel1 = true;
            }
            else if(e.purchasedProduct.definition.storeSpecificId == boosterPremiumCoinLevel2)
            {
                PlayFabData.SERVERDATA.premiumCoinBoosterLevel2 = true;
            }
            else if(e.purchasedProduct.definition.storeSpecificId == boosterPremiumCoinLevel3)
            {
                PlayFabData.SERVERDATA.premiumCoinBoosterLevel3 = true;
            }

            // Looks up the manager by object name, so a "PLAYFABManager" object with a
            // ShopPurchaseManager must exist when validation succeeds.
            GameObject.Find("PLAYFABManager").GetComponent<ShopPurchaseManager>().InitializeShopBoosterPanels();
        }, error =>
        {
            Debug.Log("Validation failed: " + error.GenerateErrorReport());
        });

        // Reached before the PlayFab callback runs, so the store marks the consumable as consumed
        // whatever the validation result turns out to be.
        return PurchaseProcessingResult.Complete;
    }
}
