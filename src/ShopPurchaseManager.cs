/*
 * Shop screen controller that shares one ShopPurchaseListener across all instances through a
 * static field, which the first Awake creates and initializes. InitializeShopPrices copies store
 * prices into the labels once the controller exists. InitializeShopBoosterPanels shows owned
 * boosters as active and unlocks the next tier. BuyCoinBooster starts a purchase, and its outcome
 * comes back through the listener's ProcessPurchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopPurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Static, so later managers reuse the listener built with the first manager's errorDialog and
    /// errorDescription.
    /// </summary>
    private static ShopPurchaseListener SHOPINSTANCE;

    public GameObject errorDialog;
    public Text errorDescription;

    // Booster Pack Values.
    public Text boosterCoinLevel1PriceTag;
    public Text boosterCoinLevel2PriceTag;
    public Text boosterCoinLevel3PriceTag;

    public GameObject boosterLockedPanelLevel2;
    public GameObject boosterLockedPanelLevel3;

    public void Awake()
    {
        if(SHOPINSTANCE == null)
        {
            SHOPINSTANCE = new ShopPurchaseListener(errorDialog, errorDescription);
            SHOPINSTANCE.InitializeIAP();
        }
    }

    /// <summary>
    /// If the store has not finished initializing, the price labels keep their existing text.
    /// </summary>
    public void InitializeShopPrices()
    {
        // Initialize all shop prices from Store data.

        if (SHOPINSTANCE.m_StoreController != null)
        {
            // Boosters
            Product boosterLevel1 = SHOPINSTANCE.m_StoreController.products.WithID(SHOPINSTANCE.boosterPremiumCoinLevel1);
            Product boosterLevel2 = SHOPINSTANCE.m_StoreController.products.WithID(SHOPINSTANCE.boosterPremiumCoinLevel2);
            Product boosterLevel3 = SHOPINSTANCE.m_StoreController.products.WithID(SHOPINSTANCE.boosterPremiumCoinLevel3);

            // WithID returns null for a product the store did not load, so that product's label is
            // left unchanged.
            if(boosterLevel1 != null)
                boosterCoinLevel1PriceTag.text = boosterLevel1.metadata.localizedPriceString;

            if (boosterLevel2 != null)
                boosterCoinLevel2PriceTag.text = boosterLevel2.metadata.localizedPriceString;

            if (boosterLevel3 != null)
                boosterCoinLevel3PriceTag.text = boosterLevel3.metadata.localizedPriceString;
        }
    }

    /// <summary>
    /// Tiers unlock in a chain: an active level 1 hides the level 2 lock, and an active level 2
    /// hides the level 3 lock.
    /// </summary>
    public void InitializeShopBoosterPanels()
    {
        // Initialize shop booster panels activation.
        if(PlayFabData.SERVERDATA.premiumCoinBoosterLevel1)
        {
            boosterCoinLevel1PriceTag.text = "ACTIVE";
            // The Button is expected on the price label's grandparent. Without it, GetComponent
            // returns null and this line throws.
            boosterCoinLevel1PriceTag.transform.parent.parent.GetComponent<Button>().interactable = false;
            boosterLockedPanelLevel2.SetActive(false);
        }

        if (PlayFabData.SERVERDATA.premiumCoinBoosterLevel2)
        {
            boosterCoinLevel2PriceTag.text = "ACTIVE";
            boosterCoinLevel2PriceTag.transform.parent.parent.GetComponent<Button>().interactable = false;
            boosterLockedPanelLevel3.SetActive(false);
        }

        if (PlayFabData.SERVERDATA.premiumCoinBoosterLevel3)
        {
            boosterCoinLevel3PriceTag.text = "ACTIVE";
            boosterCoinLevel3PriceTag.transform.parent.parent.GetComponent<Button>().interactable = false;
        }
    }


    /// <summary>
    /// Takes "LEVEL1", "LEVEL2" or "LEVEL3". Any other value does nothing.
    /// </summary>
    public void BuyCoinBooster(string productId)
    {
        // Covers both a store that is still initializing and one whose initialization failed.
        if (SHOPINSTANCE.m_StoreController == null)
        {
            errorDescription.text = "Shop is not Initialized. Please Check your connection.";
            errorDialog.SetActive(true);
            return;
        }

        if (productId == "LEVEL1")
        {
            SHOPINSTANCE.m_StoreController.InitiatePurchase(SHOPINSTANCE.boosterPremiumCoinLevel1);
        }
        else if (productId == "LEVEL2")
        {
            SHOPINSTANCE.m_StoreController.InitiatePurchase(SHOPINSTANCE.boosterPremiumCoinLevel2);
        }
        else if (productId == "LEVEL3")
        {
            SHOPINSTANCE.m_StoreController.InitiatePurchase(SHOPINSTANCE.boosterPremiumCoinLevel3);
        }
    }
}
