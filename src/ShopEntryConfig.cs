using System;
using TALDEVIO;
using UnityEngine;

public enum ShopEntryType
{
    Group,
    Item
}

/// <summary>
/// How an item is paid for, or Locked, Unlocked and Equipped for items that are never bought.
/// </summary>
public enum CurrencyType
{
    Coin,
    Cash,
    Locked,
    Unlocked,
    Equipped
}

public enum EquipSlot
{
    None,
    Dragon,
    Costume
}

public enum ShopEntryButtonState
{
    Buyable,
    Openable,
    Equippable,
    Equipped,
    Unlocked,
    Locked
}

/// <summary>
/// A group of entries, or an item: what it grants (targetItem), how it is paid and, for an
/// equippable, its slot.
/// </summary>
public class ShopEntryConfig : ScriptableObject
{
    [Serializable]
    public class EntryInfo
    {
        public string title;
        public string description;
        public Sprite sprite;
        public Sprite disabledSprite;
    }

    [Serializable]
    public class ItemInfo
    {
        public ShopItemType itemType;
        public CurrencyType currencyType;
        public int cost;
        public string productCode;
        public string targetItem;
        public EquipSlot equipSlot;
    }

    public ShopEntryType entryType;
    public EntryInfo entryInfo;
    public ItemInfo itemInfo;
    public ShopEntryConfig[] entries;
}
