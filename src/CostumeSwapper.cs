using System;
using UnityEngine;

public enum EquippedCostume
{
    Normal,
    Dark,
    Honey,
    Hyacinth,
    Sunset,
    Light
}

/// <summary>
/// The hero's costume, named by the saved costume equip; none equipped is the normal one.
/// </summary>
public class CostumeSwapper : Manager<CostumeSwapper>
{
    internal EquippedCostume equippedCostume;

    private void Awake()
    {
        Enum.TryParse(Singleton<UserDataManager>.Instance.costumeEquip.equippedItemCode, true, out equippedCostume);
    }
}
