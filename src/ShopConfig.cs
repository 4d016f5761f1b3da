using System.Collections.Generic;
using System.Linq;
using TALDEVIO;
using UnityEngine;

/// <summary>
/// The shop's tree of entries from the home group. Cash items are the store's products: rewardables
/// are consumable, the rest non-consumable.
/// </summary>
public class ShopConfig : ScriptableObject
{
    public ShopEntryConfig homeEntry;

    IEnumerable<ShopEntryConfig> AllEntries(ShopEntryConfig entry)
    {
        return new[] { entry }.Concat(entry.entries.SelectMany(AllEntries));
    }

    IEnumerable<ShopEntryConfig> CashItems()
    {
        return AllEntries(homeEntry).Where(e => e.entryType == ShopEntryType.Item && e.itemInfo.currencyType == CurrencyType.Cash);
    }

    /// <summary>
    /// The group with that name, or null.
    /// </summary>
    public ShopEntryConfig FindGroupEntry(string groupName)
    {
        return AllEntries(homeEntry).FirstOrDefault(e => e.entryType == ShopEntryType.Group && e.name == groupName);
    }

    public ShopEntryConfig GetEntryByProductCode(string productCode)
    {
        return CashItems().FirstOrDefault(e => e.itemInfo.productCode == productCode);
    }

    public List<ShopEntryConfig> GetAllConsumables()
    {
        return CashItems().Where(e => e.itemInfo.itemType == ShopItemType.Rewardable).ToList();
    }

    public List<ShopEntryConfig> GetAllNonConsumables()
    {
        return CashItems().Where(e => e.itemInfo.itemType != ShopItemType.Rewardable).ToList();
    }
}
