/*
 * Runs the in-game shop screen: it shows one group of shop entries at a time from shopConfig,
 * builds a button for each entry, and routes clicks by each button's state to buy, open-group,
 * equip, unequip or info popups. On open it logs an analytics event, picks the starting group and
 * builds the list through Load, which FillContent and IdentifyState complete. Purchases go through
 * BuyRequest (coin balance or in-app product), then Buy grants the item and RefreshAllState
 * recomputes every button. Ownership and equipped items live in UserDataManager, reached through
 * the per-slot helpers at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TALDEVIO;
using TORVONO;

public class ShopPanel : QGMonobehaviour
{
    public Text titleText;
    public Text descriptionText;
    public GameObject container;
    /// <summary>
    /// Template button that stays a child of container: FillContent loads the first entry into it
    /// and clones it for the others, and ClearContents spares it.
    /// </summary>
    public ShopEntryButton shopEntryButton;
    public ShopConfig shopConfig;

    /// <summary>
    /// Group whose entries are on screen. When it is null, Load falls back to shopConfig.homeEntry,
    /// and OnBack compares it with homeEntry by reference to choose between leaving the shop and
    /// returning home.
    /// </summary>
    [HideInInspector]
    public ShopEntryConfig currentShopEntryGroup;

    /// <summary>
    /// Coins deducted by BuyRequest during this visit, reported when the shop is left from the home
    /// group; buying items costing 60 and 25 gives 85.
    /// </summary>
    private int coinsSpent;

    void Start()
    {
        // When the shop screen asks for a particular group, open it directly; otherwise the field
        // stays null and Load shows the home group.
        if (ATExtensions.HasValue(UI.ShopScreen.targetGroup))
        {
            currentShopEntryGroup = shopConfig.FindGroupEntry(UI.ShopScreen.targetGroup);
        }
        string logDate = System.DateTime.Now.ToString("dd/MM/yyyy");
        FlurryAnalytics.Instance.LogEventWithParameters("EnterStore", new Dictionary<string, string>()
        {
            {"Date", logDate},
            {"AppVersion", VersionChecker.Instance.CurrentVersionName},
            {"UserID", SystemInfo.deviceUniqueIdentifier},
            {"SessionID", "YOUR_FLURRY_API_KEY"},
            {ShopActions.LifetmeCoins.ToString(), UserDataManager.Instance.LifetimeCoins.ToString()},
        });

        // The counter is reset before Load, so nothing spent on an earlier visit is reported
        // again.
        coinsSpent = 0;
        Load();
    }

    void Update()
    {
        // Escape acts as back, but only while no popup is open and no screen transition is
        // running, so a single press cannot dismiss a popup and also navigate.
        if (Input.GetKeyDown(KeyCode.Escape)
            && !GenericPopupManager.Instance.isShown
            && !ScreenManager.Instance.isTransitioning
        )
        {
            OnBack();
        }
    }

    void Load()
    {
        // Scrolls the list back to the top, so a newly shown group does not open at an old scroll
        // offset.
        container.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<Animator>().SetTrigger("TransitionIn");

        // Removes every clone from the previous group before refilling; the template survives and
        // is loaded again by FillContent.
        ClearContents(shopEntryButton.gameObject);

        if (currentShopEntryGroup == null)
        {
            currentShopEntryGroup = shopConfig.homeEntry;
        }

        // The title is shown in upper case; the description is shown exactly as configured.
        titleText.text = currentShopEntryGroup.entryInfo.title.ToUpper();
        descriptionText.text = currentShopEntryGroup.entryInfo.description;

        FillContent(currentShopEntryGroup, shopEntryButton, container.transform);
    }

    public void OnBack()
    {
        // Reference comparison: true only when the home group itself is showing.
        bool isMainGroup = currentShopEntryGroup == shopConfig.homeEntry;

        MasterAudio.PlaySoundAndForget("ui_buttonclick");

        if (isMainGroup)
        {
            // From home, the shop closes and the visit totals are logged; from any subgroup, Back
            // always returns to home, never to an intermediate group.
            UI.Abstract.Screen<UI.ShopScreen>.Instance.OnBackClick();
            GetComponent<Animator>().SetTrigger("TransitionOut");

            SendDataToFlurryAnalytics(ShopActions.CoinSpent.ToString(), coinsSpent.ToString());
            SendDataToFlurryAnalytics(ShopActions.CurrentWalletValue.ToString(), UserDataManager.Instance.Coin.ToString());
        }
        else
        {
            currentShopEntryGroup = shopConfig.homeEntry;
            Load();
        }

    }

    void FillContent(ShopEntryConfig shopEntryGroup, ShopEntryButton prefab, Transform parent)
    {
        // A group with 3 entries loads the template with entry 0 and instantiates 2 clones under
        // parent for entries 1 and 2.
        int entryCount = shopEntryGroup.entries.Length;

        for (int i = 0; i < entryCount; i++)
        {
            ShopEntryConfig config = shopEntryGroup.entries[i];
            ShopEntryButton entryButton = null;
            // The first entry reuses the template instead of spawning a new object, so the list
            // never holds an extra hidden button.
            if (i == 0)
            {
                entryButton = prefab;
            }
            else
            {
                entryButton = GameObject.Instantiate(prefab.gameObject, parent).GetComponent<ShopEntryButton>();
            }

            entryButton.Load(config);

            IdentifyState(entryButton);

            // The template's Button survives across loads, so old listeners are removed first;
            // otherwise one click would also run handlers from every earlier group.
            entryButton.GetComponent<Button>().onClick.RemoveAllListeners();
            entryButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                MasterAudio.PlaySoundAndForget("ui_buttonclick");
                // entryButton is declared inside the loop, so each closure captures its own
                // button, and currentState is read at click time, so state changes from
                // RefreshAllState, Equip or Unequip apply without rebuilding the listeners.
                switch (entryButton.currentState)
                {
                    case ShopEntryButtonState.Buyable:
                        // The purchase only starts from the popup's confirm callback; the flag
                        // tells the popup whether the price is in coins.
                        GenericPopupManager.Instance.Show(
                            new PopupMessage(
                                entryButton.config.entryInfo.title,
                                entryButton.config.entryInfo.description,
                                entryButton.DisplayPrice,
                                entryButton.config.entryInfo.sprite,
                                entryButton.config.itemInfo.currencyType == CurrencyType.Coin,
                                "CANCEL"),
                            () => { BuyRequest(entryButton); });
                        descriptionText.text = entryButton.config.entryInfo.description;
                        break;
                    case ShopEntryButtonState.Openable:
                        SendDataToFlurryAnalytics(ShopActions.OpenShopCategory.ToString(), entryButton.config.entryInfo.title);

                        // Entering a subgroup rebuilds the whole list for that group, and the
                        // subgroup's own entries become the buttons.
                        currentShopEntryGroup = config;
                        Load();
                        break;
                    case ShopEntryButtonState.Equippable:
                        // Equipping is confirmed through a popup; the analytics event fires only
                        // on confirm.
                        GenericPopupManager.Instance.Show(
                            new PopupMessage(
                                entryButton.config.entryInfo.title,
                                entryButton.config.entryInfo.description,
                                "EQUIP",
                                entryButton.config.entryInfo.sprite,
                                false,
                                "CANCEL"),
                            () => {
                                SendDataToFlurryAnalytics(ShopActions.Equipped.ToString(), entryButton.config.entryInfo.title);
                                Equip(entryButton);
                            });
                        descriptionText.text = entryButton.config.entryInfo.description;
                        break;
                    case ShopEntryButtonState.Equipped:
                        GenericPopupManager.Instance.Show(
                            new PopupMessage(
                                entryButton.config.entryInfo.title,
                                entryButton.config.entryInfo.description,
                                "UNEQUIP",
                                entryButton.config.entryInfo.sprite,
                                false,
                                "CANCEL"),
                            () => {
                                SendDataToFlurryAnalytics(ShopActions.Unequipped.ToString(), entryButton.config.entryInfo.title);
                                Unequip(entryButton);
                            });
                        descriptionText.text = entryButton.config.entryInfo.description;
                        break;
                    case ShopEntryButtonState.Unlocked:
                        // Unlocked and Locked entries only show an information popup with no
                        // confirm action.
                        GenericPopupManager.Instance.Show(
                            new PopupMessage(
                                "UNLOCKED",
                                entryButton.config.entryInfo.title,
                                "OK",
                                entryButton.config.entryInfo.sprite,
                                false,
                                "CANCEL"),
                            null);
                        break;
                    case ShopEntryButtonState.Locked:
                        GenericPopupManager.Instance.Show(
                            new PopupMessage(
                                "LOCKED",
                                entryButton.config.entryInfo.title,
                                "OK",
                                entryButton.config.entryInfo.sprite,
                                false,
                                "CANCEL"),
                            null);
                        break;
                }
            });
        }
    }

    public void RefreshAllState()
    {
        // Rebuilds every visible button's state from UserDataManager, skipping children without a
        // ShopEntryButton; it is also the callback for finished in-app purchases.
        for (int i = container.transform.childCount - 1; i >= 0; i--)
        {
            ShopEntryButton childButton = container.transform.GetChild(i).GetComponent<ShopEntryButton>();
            if (childButton != null)
            {
                IdentifyState(childButton);
            }
        }
    }

    void IdentifyState(ShopEntryButton entryButton)
    {
        // Non-item entries are groups and always become Openable.
        bool isItem = entryButton.config.entryType == ShopEntryType.Item;

        if (isItem)
        {
            switch (entryButton.config.itemInfo.itemType)
            {
                case ShopItemType.Unlockable:
                    // An unlockable counts as owned when the user has unlocked it or when it is
                    // priced as CurrencyType.Unlocked.
                    if (UserDataManager.Instance.unlockedItems.IsUnlocked(entryButton.config.itemInfo.targetItem) || entryButton.config.itemInfo.currencyType == CurrencyType.Unlocked)
                    {
                        entryButton.ChangeState(ShopEntryButtonState.Unlocked);
                    }
                    else
                    {
                        // The health recovery tiers are sequential: tier 2 is usable only once
                        // tier 1 is unlocked, and so on. Until then the button is not interactable
                        // and its cost and sprite are drawn at half alpha.
                        if (entryButton.config.itemInfo.targetItem == "healthrecovery2")
                        {
                            if (UserDataManager.Instance.unlockedItems.IsUnlocked("healthrecovery1"))
                            {
                                entryButton.entryButton.interactable = true;
                                entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 1f);
                            }
                            else
                            {
                                entryButton.entryButton.interactable = false;
                                entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 0.5f);
                            }
                        }
                        else if (entryButton.config.itemInfo.targetItem == "healthrecovery3")
                        {
                            if (UserDataManager.Instance.unlockedItems.IsUnlocked("healthrecovery2"))
                            {
                                entryButton.entryButton.interactable = true;
                                entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 1f);
                            }
                            else
                            {
                                entryButton.entryButton.interactable = false;
                                entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 0.5f);
                            }
                        }
                        else if (entryButton.config.itemInfo.targetItem == "healthrecovery4")
                        {
                            if (UserDataManager.Instance.unlockedItems.IsUnlocked("healthrecovery3"))
                            {
                                entryButton.entryButton.interactable = true;
                                entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 1f);
                            }
                            else
                            {
                                entryButton.entryButton.interactable = false;
                                entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 0.5f);
                            }
                        }
                        // Unowned unlockables are always Buyable; a dimmed tier still gets this
                        // state, and only interactable=false blocks its clicks.
                        entryButton.ChangeState(ShopEntryButtonState.Buyable);
                    }
                    break;
                case ShopItemType.Equippable:
                    // Equippable buttons start fully visible and interactable; only the Locked
                    // branch below dims them again.
                    entryButton.entryButton.interactable = true;
                    entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 1f);
                    // Items priced as CurrencyType.Equipped show as equipped while nothing else
                    // holds their slot. Any other button in the same slot still marked Equipped is
                    // then cleared, so each slot shows at most one equipped item.
                    if (GetUserEquippedItem(entryButton.config.itemInfo.equipSlot) == entryButton.config.itemInfo.targetItem || (entryButton.config.itemInfo.currencyType == CurrencyType.Equipped && !GetUserEquippedItem(entryButton.config.itemInfo.equipSlot).HasValue()))
                    {
                        entryButton.ChangeState(ShopEntryButtonState.Equipped);

                        // Clearing the other buttons does not touch storage here, because Unequip
                        // only clears the slot when the stored code matches that other button's
                        // item.
                        int childCount = container.transform.childCount;
                        for (int i = 0; i < childCount; i++)
                        {
                            ShopEntryButton otherButton = container.transform.GetChild(i).GetComponent<ShopEntryButton>();

                            if (otherButton == entryButton)
                                continue;


                            if (otherButton.config.itemInfo.itemType == ShopItemType.Equippable
                                && otherButton.config.itemInfo.equipSlot == entryButton.config.itemInfo.equipSlot
                                && otherButton.currentState == ShopEntryButtonState.Equipped)
                            {
                                Unequip(otherButton);
                            }
                        }
                    }
                    else
                    {
                        // Owned items, and items priced as Unlocked or Equipped, can be equipped
                        // without paying.
                        if (IsUserUnlockedEquippableItem(entryButton.config.itemInfo.targetItem, entryButton.config.itemInfo.equipSlot) || entryButton.config.itemInfo.currencyType == CurrencyType.Unlocked || entryButton.config.itemInfo.currencyType == CurrencyType.Equipped)
                        {
                            entryButton.ChangeState(ShopEntryButtonState.Equippable);
                        }
                        else
                        {
                            // Locked-priced items show as Locked and are dimmed; any other
                            // currency leaves the item Buyable.
                            if (entryButton.config.itemInfo.currencyType == CurrencyType.Locked)
                            {
                                entryButton.ChangeState(ShopEntryButtonState.Locked);
                                entryButton.entryButton.interactable = false;
                                entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 0.5f);
                            }
                            else
                            {
                                entryButton.ChangeState(ShopEntryButtonState.Buyable);
                            }
                        }
                    }
                    break;
                default:
                    entryButton.ChangeState(ShopEntryButtonState.Buyable);
                    break;
            }
        }
        else
        {
            // The reused template may still carry a locked item's dimmed look.
            entryButton.entryButton.interactable = true;
            entryButton.costContainer.color = entryButton.spriteImage.color = new Color(1f, 1f, 1f, 1f);
            entryButton.ChangeState(ShopEntryButtonState.Openable);
        }
    }

    void BuyRequest(ShopEntryButton entryButton)
    {
        // Only Coin and Cash are handled; other currency types reach only the analytics line at
        // the end.
        switch (entryButton.config.itemInfo.currencyType)
        {
            case CurrencyType.Coin:
                // Example: with 100 coins and a cost of 60, the balance becomes 40, coinsSpent
                // rises by 60 and the item is granted at once.
                if (UserDataManager.Instance.Coin >= entryButton.config.itemInfo.cost)
                {
                    UserDataManager.Instance.Coin -= entryButton.config.itemInfo.cost;
                    coinsSpent += entryButton.config.itemInfo.cost;
                    Buy(entryButton);
                }
                else
                {
                    // When coins are short, a popup is shown and its confirm jumps straight to the
                    // "coinBundles" group.
                    GenericPopupManager.Instance.Show("notenoughcoins", 
                        () => { 
                            currentShopEntryGroup = shopConfig.FindGroupEntry("coinBundles");
                            Load();
                        });
                }
                break;
            case CurrencyType.Cash:
                Debug.Log("Buy IAP: " + entryButton.config.itemInfo.productCode);
                // The completion callback is set before the purchase starts, so the list refreshes
                // when the store reports success; no coins are tracked for cash purchases.
                PurchaseManager.Instance.onPurchaseCompleted = RefreshAllState;
                PurchaseManager.Instance.BuyProductCode(entryButton.config.itemInfo.productCode);
                break;
        }

        // Logged on every attempt, whether or not the purchase succeeds.
        SendDataToFlurryAnalytics(ShopActions.BuyAttempt.ToString(), entryButton.config.entryInfo.title);
    }

    void Buy(ShopEntryButton entryButton)
    {
        // Coin purchases reach Buy already paid; Buy only grants the item and updates the UI.
        MasterAudio.PlaySoundAndForget("ui_buttonBuy");
        switch (entryButton.config.itemInfo.itemType)
        {
            case ShopItemType.Rewardable:
                // Rewardable entries grant coins based on targetItem and leave the button state
                // unchanged.
                UserDataManager.Instance.EarnCoinByRewardable(entryButton.config.itemInfo.targetItem);
                GenericPopupManager.Instance.Show(
                    new PopupMessage(
                        "RECEIVED",
                        entryButton.config.entryInfo.title,
                        "OK",
                        entryButton.config.entryInfo.sprite,
                        false,
                        "CANCEL"),
                    () => {
                        SendDataToFlurryAnalytics(ShopActions.BuySuccess.ToString(), entryButton.config.entryInfo.title);

                    },
                    null, null, true);
                break;
            case ShopItemType.Unlockable:
                // The state changes before the unlock is saved, and RefreshAllState at the end
                // recomputes it from the saved data anyway.
                entryButton.ChangeState(ShopEntryButtonState.Unlocked);
                UserDataManager.Instance.Unlock(entryButton.config.itemInfo.targetItem);
                GenericPopupManager.Instance.Show(
                    new PopupMessage(
                        "UNLOCKED",
                        entryButton.config.entryInfo.title,
                        "OK",
                        entryButton.config.entryInfo.sprite,
                        false,
                        "CANCEL"),
                    () => {
                        SendDataToFlurryAnalytics(ShopActions.BuySuccess.ToString(), entryButton.config.entryInfo.title);
                    },
                    null, null, true);
                break;
            case ShopItemType.Equippable:
                // Buying an equippable only marks it as owned; the popup's confirm action equips
                // it.
                entryButton.ChangeState(ShopEntryButtonState.Equippable);
                UserUnlockEquippableItem(entryButton.config.itemInfo.targetItem, entryButton.config.itemInfo.equipSlot);
                GenericPopupManager.Instance.Show(
                    new PopupMessage(
                        "UNLOCKED",
                        entryButton.config.entryInfo.title,
                        "EQUIP",
                        entryButton.config.entryInfo.sprite,
                        false,
                        "CANCEL"),
                    () => {
                        Equip(entryButton);
                        SendDataToFlurryAnalytics(ShopActions.Equipped.ToString(), entryButton.config.entryInfo.title);
                    },
                    null, null, true);
                break;
        }
        // Runs right after the popup is shown, before any of its confirm callbacks, so the tier
        // locks and slot states reflect the new purchase at once.
        RefreshAllState();
    }

    void Equip(ShopEntryButton entryButton)
    {
        entryButton.ChangeState(ShopEntryButtonState.Equipped);
        // The new item is saved before the loop, so Unequip on the other buttons sees a stored
        // code that differs from theirs and leaves the slot alone.
        SetUserEquipItem(entryButton.config.itemInfo.targetItem, entryButton.config.itemInfo.equipSlot);

        // Every other Equipped button in the same slot is switched back to Equippable and logged,
        // so each slot shows only one equipped item.
        int childCount = container.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            ShopEntryButton otherButton = container.transform.GetChild(i).GetComponent<ShopEntryButton>();

            if (otherButton == entryButton)
                continue;


            if (otherButton.config.itemInfo.itemType == ShopItemType.Equippable
                && otherButton.config.itemInfo.equipSlot == entryButton.config.itemInfo.equipSlot
                && otherButton.currentState == ShopEntryButtonState.Equipped)
            {
                Unequip(otherButton);
                SendDataToFlurryAnalytics(ShopActions.Unequipped.ToString(), otherButton.config.entryInfo.title);
            }
        }
    }

    void Unequip(ShopEntryButton entryButton)
    {
        entryButton.ChangeState(ShopEntryButtonState.Equippable);
        // Storage is cleared only when this item is the one saved for its slot; otherwise only the
        // button changes.
        if (entryButton.config.itemInfo.targetItem == GetUserEquippedItem(entryButton.config.itemInfo.equipSlot))
        {
            SetUserEquipItem(string.Empty, entryButton.config.itemInfo.equipSlot);
        }
    }

    /// <summary>
    /// Walks backwards and destroys every child except the template button.
    /// </summary>
    void ClearContents(GameObject immortalContent)
    {
        for (int i = container.transform.childCount - 1; i >= 0; i--)
        {
            if (shopEntryButton.gameObject != container.transform.GetChild(i).gameObject)
                Destroy(container.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Only Dragon and Costume slots are stored; any other slot is ignored.
    /// </summary>
    public void UserUnlockEquippableItem(string code, EquipSlot equipSlot)
    {
        switch (equipSlot)
        {
            case EquipSlot.Dragon:
                UserDataManager.Instance.UnlockDragon(code);
                break;
            case EquipSlot.Costume:
                UserDataManager.Instance.UnlockCostume(code);
                break;
        }
    }

    /// <summary>
    /// Any slot other than Dragon or Costume reports false, so its items never count as owned.
    /// </summary>
    public bool IsUserUnlockedEquippableItem(string code, EquipSlot equipSlot)
    {
        switch (equipSlot)
        {
            case EquipSlot.Dragon:
                return UserDataManager.Instance.dragonEquip.IsUnlocked(code);
            case EquipSlot.Costume:
                return UserDataManager.Instance.costumeEquip.IsUnlocked(code);
            default:
                return false;
        }
    }

    /// <summary>
    /// Passing string.Empty clears the slot, as Unequip does.
    /// </summary>
    public void SetUserEquipItem(string code, EquipSlot equipSlot)
    {
        switch (equipSlot)
        {
            case EquipSlot.Dragon:
                UserDataManager.Instance.EquipDragon(code);
                break;
            case EquipSlot.Costume:
                UserDataManager.Instance.EquipCostume(code);
                break;
        }
    }

    /// <summary>
    /// Unknown slots return string.Empty, which IdentifyState treats as an empty slot.
    /// </summary>
    public string GetUserEquippedItem(EquipSlot equipSlot)
    {
        switch (equipSlot)
        {
            case EquipSlot.Dragon:
                return UserDataManager.Instance.dragonEquip.equippedItemCode;
            case EquipSlot.Costume:
                return UserDataManager.Instance.costumeEquip.equippedItemCode;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Each call logs one "StoreScreen" event that carries a single name/value pair.
    /// </summary>
    private void SendDataToFlurryAnalytics(string paramName, string paramValue)
    {
        FlurryAnalytics.Instance.LogEventWithParameters("StoreScreen", new Dictionary<string, string>(){
            {paramName, paramValue}
        });
    }
}
