/*
 * Runs in-app purchases through Unity IAP, turning shop entries into store product ids made of the
 * bundle identifier, a dot and the entry's product code. Awake registers every consumable and
 * non-consumable from the shop config and starts initialisation. OnInitialized stores the
 * controller, and only after that can prices be read and purchases started. A finished purchase
 * comes back through ProcessPurchase, which strips the prefix and grants coins or unlocks the
 * matching entry. It then shows a popup when a shop screen is open and fires the one-shot
 * onPurchaseCompleted callback.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using TALDEVIO;
using UI;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using KHD;

public class PurchaseManager : Singleton<PurchaseManager>, IStoreListener
{
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;
    public ShopConfig shopConfig = null;
    /// <summary>
    /// Loads the config from Resources on first access and caches it in the public field, so a
    /// value already set there is used as is.
    /// </summary>
    public ShopConfig ShopConfig
    {
        get
        {
            if (shopConfig == null)
            {
                shopConfig = Resources.Load<ShopConfig>("Data/Configurations/ShopConfig");
            }
            return shopConfig;
        }
    }
    string bundleIdentifier = "com.beltarix.renrivik.superbheem";
    public System.Action onPurchaseCompleted;

    private void Awake()
    {
        // When Immortalize returns false, this instance stops here and starts no store
        // initialisation.
        if (Immortalize() == false) return;
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Initialisation counts as done only after OnInitialized has stored both the controller
        // and the extension provider. Until then, another call builds and submits a new request.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        #region AUTO CONFIGURE
        var consumables = ShopConfig.GetAllConsumables();
        for (int i = 0, len = consumables.Count; i < len; i++)
        {
            // A product code 'gems' becomes the bundle identifier followed by '.gems'.
            // BuyProductCode, GetProductPrice and the purchase handlers build or strip the same
            // prefix, so all of them must agree.
            builder.AddProduct(bundleIdentifier + "." + consumables[i].itemInfo.productCode, ProductType.Consumable);
        }

        var nonConsumables = ShopConfig.GetAllNonConsumables();
        for (int i = 0, len = nonConsumables.Count; i < len; i++)
        {
            builder.AddProduct(bundleIdentifier + "." + nonConsumables[i].itemInfo.productCode, ProductType.NonConsumable);
        }
        #endregion

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductCode(string productCode)
    {
        BuyProductID(bundleIdentifier + "." + productCode);
    }
    public string GetProductPrice(string productCode)
    {
        if (!IsInitialized())
        {
            // An empty string means either that the store is not initialised yet or that the id is
            // unknown to it.
            return string.Empty;
        }
        Product product = m_StoreController.products.WithID(bundleIdentifier + "." + productCode);
        if (product != null)
        {
            return product.metadata.localizedPriceString;
        }
        else
        {
            return string.Empty;
        }
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // A product the store knows but marks unavailable is refused here and only logged; no
            // failure callback or popup follows.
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

        // Only Apple platforms restore through IAppleExtensions, and restored transactions are
        // delivered again through ProcessPurchase.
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

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        OnPurchaseComplete(args.purchasedProduct);
        // Complete tells Unity IAP that the transaction is finished, so it is not delivered again
        // on a later launch.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseComplete(Product product)
    {
        // Checked before granting so that the popup only appears while a shop screen exists;
        // rewards are granted either way.
        bool isStoreScreen = FindObjectOfType<ShopScreen>() != null;

        // Replace removes every copy of the prefix, so the bundle identifier plus '.gems' gives
        // 'gems'.
        string productCode = product.definition.id.Replace(bundleIdentifier + ".", string.Empty);
        print("BUY " + productCode);
        // Reads the field directly. The ShopConfig getter fills it during InitializePurchasing
        // unless it was already set.
        ShopEntryConfig entryConfig = shopConfig.GetEntryByProductCode(productCode);
        if (entryConfig != null)
        {
            MasterAudio.PlaySoundAndForget("ui_buttonBuy");
            switch (entryConfig.itemInfo.itemType)
            {
                case ShopItemType.Rewardable:
                    // Rewardable entries add the coins of the matching rewardable config, and
                    // Unlockable entries add their target to the saved unlock list.
                    UserDataManager.Instance.EarnCoinByRewardable(entryConfig.itemInfo.targetItem);
                    if (isStoreScreen)
                    {
                        // The analytics event is logged from the popup's callback, so it is tied
                        // to the popup and is not sent when no shop screen is open.
                        GenericPopupManager.Instance.Show(new PopupMessage("RECEIVED", entryConfig.entryInfo.title, "OK", entryConfig.entryInfo.sprite, false), () =>
                        {
                            FlurryAnalytics.Instance.LogEventWithParameters("StoreScreen", new Dictionary<string, string>()
                            {
                                { ShopActions.BuySuccess.ToString(), entryConfig.entryInfo.title },
                            });
                        });
                    }
                    break;
                case ShopItemType.Unlockable:
                    UserDataManager.Instance.Unlock(entryConfig.itemInfo.targetItem);
                    if (isStoreScreen)
                    {
                        GenericPopupManager.Instance.Show(new PopupMessage("UNLOCKED", entryConfig.entryInfo.title, "OK", entryConfig.entryInfo.sprite, false), () =>
                        {
                            FlurryAnalytics.Instance.LogEventWithParameters("StoreScreen", new Dictionary<string, string>()
                            {
                                { ShopActions.BuySuccess.ToString(), entryConfig.entryInfo.title },
                            });
                        });
                    }
                    break;
                default:
                    break;
            }
        }

        // Runs once and is then cleared, even when the product matched no shop entry.
        if (onPurchaseCompleted != null)
        {
            onPurchaseCompleted();
            onPurchaseCompleted = null;
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. 
        // Consider offering this product for purchase again if it hasn't been purchased 
        // and appears to be a valid choice. Note that products may fail to be purchased for
        //reasons outside of user's control.
        bool isStoreScreen = FindObjectOfType<ShopScreen>() != null;

        // onPurchaseCompleted is neither called nor cleared on failure, so a callback set for this
        // purchase stays until the next success.
        string productCode = product.definition.id.Replace(bundleIdentifier + ".", string.Empty);
        ShopEntryConfig entryConfig = shopConfig.GetEntryByProductCode(productCode);
        if (entryConfig != null)
        {
            if (isStoreScreen)
            {
                GenericPopupManager.Instance.Show(new PopupMessage("FAILED TO BUY: ", entryConfig.entryInfo.title, "OK", entryConfig.entryInfo.sprite, false), () =>
                {
                    FlurryAnalytics.Instance.LogEventWithParameters("StoreScreen", new Dictionary<string, string>()
                            {
                                { ShopActions.BuyFailed.ToString(), entryConfig.entryInfo.title },
                            });
                });
            }
        }

        // Logs the store-specific id rather than the cross-store id used for the lookup above.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
