/*
 * Displays one shop entry. Load stores the config and sets the title and sprite. It uses the
 * disabled sprite only for items whose currency is Locked and that have one. ChangeState then sets
 * the cost label for the entry's state. In the Buyable state it shows DisplayPrice, which asks
 * PurchaseManager for the store price of Cash items and otherwise prints the numeric cost. Load
 * has to run before ChangeState, since both read config.
 */
using UnityEngine;
using UnityEngine.UI;
using TALDEVIO;

public class ShopEntryButton : QGMonobehaviour
{
    public Image container;
    public Image spriteImage;
    public Image costContainer;
    public Image coinIcon;

    public Text titleText;
    public Text costText;
    public Button entryButton;

    /// <summary>
    /// Hidden in the inspector because Load assigns it at runtime.
    /// </summary>
    [HideInInspector] public ShopEntryConfig config;
    public ShopEntryButtonState currentState;

    public string DisplayPrice
    {
        get
        {
            if (config.itemInfo.currencyType == CurrencyType.Cash)
            {
                return PurchaseManager.Instance.GetProductPrice(config.itemInfo.productCode);
            }
            else
            {
                return config.itemInfo.cost.ToString();
            }
        }
    }

    public void Load(ShopEntryConfig _config)
    {
        config = _config;
        titleText.text = config.entryInfo.title;
        if (config.entryInfo.sprite != null)
        {
            spriteImage.gameObject.SetActive(true);
            spriteImage.sprite = config.entryInfo.sprite;
            if (config.entryInfo.disabledSprite != null && config.itemInfo.currencyType == CurrencyType.Locked)
            {
                spriteImage.sprite = config.entryInfo.disabledSprite;
            }
        }
        else
        {
            // An entry with no sprite hides the image instead of showing an empty one.
            spriteImage.gameObject.SetActive(false);
        }
    }

    public void ChangeState(ShopEntryButtonState newState)
    {
        // The coin icon is hidden first, so only a Buyable entry paid in coins turns it back on.
        // Every other state leaves it hidden.
        coinIcon.gameObject.SetActive(false);
        
        currentState = newState;
        switch (currentState)
        {
            case ShopEntryButtonState.Buyable:
                costText.text = DisplayPrice;
                coinIcon.gameObject.SetActive(config.itemInfo.currencyType == CurrencyType.Coin);
                break;
            case ShopEntryButtonState.Openable:
                costText.text = "OPEN";
                break;
            case ShopEntryButtonState.Equippable:
                costText.text = "EQUIP";
                break;
            case ShopEntryButtonState.Equipped:
                costText.text = "EQUIPPED";
                break;
            case ShopEntryButtonState.Unlocked:
                costText.text = "UNLOCKED";
                break;
            case ShopEntryButtonState.Locked:
                costText.text = "LOCKED";
                break;
        }
    }
}
