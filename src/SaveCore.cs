/*
 * Reads and writes the player's saved state through PlayerPrefs, one key per value. Numbers are
 * ints that default to zero, and the overall result is stored as JSON. Unlockable and equippable
 * items are stored as their string data. Equippables use two keys per slot: the unlocked list and
 * the equipped code.
 */
using UnityEngine;

/// <summary>
/// What the player keeps between starts, in PlayerPrefs.
/// </summary>
public static class SaveCore
{
    public static int GetCoins()
    {
        // Gives 0 when no coins have ever been saved.
        return PlayerPrefs.GetInt("Coins", 0);
    }

    public static void SaveCoins(int coins)
    {
        // Only sets the value in PlayerPrefs; Unity writes prefs to disk on application quit or on
        // an explicit PlayerPrefs.Save.
        PlayerPrefs.SetInt("Coins", coins);
    }

    public static int GetLifetimeCoins()
    {
        return PlayerPrefs.GetInt("LifetimeCoins", 0);
    }

    public static void SaveLifetimeCoins(int coins)
    {
        PlayerPrefs.SetInt("LifetimeCoins", coins);
    }

    public static int GetLifetimeSessionCount()
    {
        return PlayerPrefs.GetInt("LifetimeSessions", 0);
    }

    public static void SaveLifetimeSessionCount(int count)
    {
        PlayerPrefs.SetInt("LifetimeSessions", count);
    }

    public static int GetBestScore()
    {
        return PlayerPrefs.GetInt("BestScore", 0);
    }

    public static void SaveBestScore(int score)
    {
        PlayerPrefs.SetInt("BestScore", score);
    }

    public static UnlockableItem GetUnlockables()
    {
        return LoadItem(new UnlockableItem(), "Unlockables");
    }

    public static void SaveUnlockables(UnlockableItem items)
    {
        // Written under the same key that GetUnlockables reads.
        PlayerPrefs.SetString("Unlockables", items.GetStringData());
    }

    public static EquippableItem GetDragonEquip()
    {
        return LoadEquip("Dragon");
    }

    public static void SaveDragonEquip(EquippableItem item)
    {
        SaveEquip(item, "Dragon");
    }

    public static EquippableItem GetCostumeEquip()
    {
        return LoadEquip("Costume");
    }

    public static void SaveCostumeEquip(EquippableItem item)
    {
        SaveEquip(item, "Costume");
    }

    public static EquippableItem GetWorldEquip()
    {
        return LoadEquip("World");
    }

    public static void SaveWorldEquip(EquippableItem item)
    {
        SaveEquip(item, "World");
    }

    public static OverallResultData GetOverallResult()
    {
        // With no saved value, "{}" gives an object whose fields keep their defaults.
        return JsonUtility.FromJson<OverallResultData>(PlayerPrefs.GetString("OverallResult", "{}"));
    }

    public static void SaveOverallResult(OverallResultData result)
    {
        PlayerPrefs.SetString("OverallResult", JsonUtility.ToJson(result));
    }

    public static bool IsStartCoinReceived()
    {
        // Stored as an int flag; only 1 counts as received.
        return PlayerPrefs.GetInt("StartCoinReceived", 0) == 1;
    }

    public static void StartCoinReceive()
    {
        PlayerPrefs.SetInt("StartCoinReceived", 1);
    }

    static T LoadItem<T>(T item, string key) where T : UnlockableItem
    {
        // Without a saved key the new item is returned as constructed, so a first start gets a
        // fresh item.
        if (PlayerPrefs.HasKey(key))
        {
            item.LoadStringData(PlayerPrefs.GetString(key));
        }
        return item;
    }

    static EquippableItem LoadEquip(string slot)
    {
        // For slot "Dragon", this reads "DragonUnlocked" for the list and "DragonEquipped" for the
        // equipped code.
        var item = LoadItem(new EquippableItem(), slot + "Unlocked");
        // Equip is called even when no code was saved, and then it gets string.Empty.
        item.Equip(PlayerPrefs.GetString(slot + "Equipped", string.Empty));
        return item;
    }

    static void SaveEquip(EquippableItem item, string slot)
    {
        PlayerPrefs.SetString(slot + "Unlocked", item.GetStringData());
        // Both keys are written in one call, so the unlocked list and the equipped code are saved
        // together.
        PlayerPrefs.SetString(slot + "Equipped", item.equippedItemCode);
    }
}
