/*
 * Keeps the player's run results, unlocks, equipped items and coin balance, and persists each
 * change through SaveCore. Awake replaces the default unlock, equip and overall-result objects
 * with the saved ones, while game and session results start fresh every launch. Each Unlock or
 * Equip method changes the in-memory item and saves it straight away. Coins go through the Coin
 * property, which saves the balance and raises OnCoinChanged.
 */
using System.Collections.Generic;
using UnityEngine;

public struct MaskInt
{
    private int mask;
    private int data;

    public int amount
    {
        get
        {
            // XOR with the same mask restores the value: setting 50 with mask 3 stores 49, and 49
            // ^ 3 gives 50 again. A default struct has both fields at zero and reads as 0.
            return data ^ mask;
        }
        set
        {
            // A new mask from 1 to 9998 is drawn on every write, so the stored pattern changes
            // even when the same value is written again.
            mask = Random.Range(1, 9999);
            data = value ^ mask;
        }
    }
}

[System.Serializable]
public class OverallResultData
{
    public int kills;
}

[System.Serializable]
public class SessionResultData
{
    public int retryCount;
}

[System.Serializable]
public class GameResultData
{
    public MaskInt score;
    public MaskInt coin;
    public int combo;
    public int maxCombo;
    public int kills;
    public int flawlessKills;
    public int hurtCount;


    public void Reset()
    {
        // score and coin are struct fields, so setting amount here writes into the stored value
        // itself.
        score.amount = 0;
        coin.amount = 0;
        combo = 0;
        maxCombo = 0;
        kills = 0;
        flawlessKills = 0;
        hurtCount = 0;
    }
}

[System.Serializable]
public class EquippableItem : UnlockableItem
{
    public string equippedItemCode = string.Empty;

    public void Equip(string code)
    {
        // Any code is accepted, whether unlocked or not, and only one code is equipped at a time.
        equippedItemCode = code;
    }

    public bool IsEquip(string code)
    {
        return (equippedItemCode == code);
    }

}

[System.Serializable]
public class UnlockableItem
{
    public List<string> unlockedItemCodes = new List<string>();

    public void Unlock(string code)
    {
        if (!unlockedItemCodes.Contains(code))
        {
            unlockedItemCodes.Add(code);
        }
    }
    public bool IsUnlocked(string code)
    {
        // A null or empty code counts as unlocked, so entries with no code need no unlock.
        if (code == null || code.Length <= 0) return true;
        return unlockedItemCodes.Contains(code);
    }

    public string GetStringData()
    {
        string ret = string.Empty;
        for (int i = 0, len = unlockedItemCodes.Count; i < len; i++)
        {
            // Codes are joined with commas, so ['a', 'b'] becomes 'a,b'. A code containing a comma
            // would come back split by LoadStringData.
            ret += unlockedItemCodes[i];
            if (i < len - 1)
            {
                ret += ",";
            }
        }
        return ret;
    }
    public void LoadStringData(string stringData)
    {
        // Replaces the whole list. An empty string yields one empty code rather than an empty
        // list.
        unlockedItemCodes = new List<string>(stringData.Split(','));
    }
}

public class UserDataManager : Singleton<UserDataManager>
{
    public OverallResultData overallResult = new OverallResultData();
    public SessionResultData sessionResult = new SessionResultData();
    public GameResultData gameResult = new GameResultData();

    public UnlockableItem unlockedItems = new UnlockableItem();

    // EQUIP
    public EquippableItem dragonEquip = new EquippableItem();
    public EquippableItem costumeEquip = new EquippableItem();
    public EquippableItem worldEquip = new EquippableItem();

    public event System.Action<int> OnCoinChanged;

    // USER DATA
    public int Coin
    {
        get
        {
            return SaveCore.GetCoins();
        }
        set
        {
            SaveCore.SaveCoins(value);
            // The new balance, not the change, is passed on, and a zero or negative balance skips
            // the lifetime save.
            if(value > 0) SaveCore.SaveLifetimeCoins(value);
            if (OnCoinChanged != null) OnCoinChanged(value);
        }
    }
    public int LifetimeCoins
    {
        get
        {
            return SaveCore.GetLifetimeCoins();
        }
    }
    public int LifetimeSession
    {
        get
        {
            return SaveCore.GetLifetimeSessionCount();
        }
        set
        {
            SaveCore.SaveLifetimeSessionCount(value);
        }
    }
    public int BestScore
    {
        get
        {
            return SaveCore.GetBestScore();
        }
        set
        {
            SaveCore.SaveBestScore(value);
        }
    }

    private void Awake()
    {
        Immortalize();

        // NON RESET SAVED DATA
        unlockedItems = SaveCore.GetUnlockables();
        dragonEquip = SaveCore.GetDragonEquip();
        costumeEquip = SaveCore.GetCostumeEquip();
        worldEquip = SaveCore.GetWorldEquip();
        overallResult = SaveCore.GetOverallResult();
    }

    // OVERALL EVAL
    public void EvaluateOverallResult()
    {
        // Adds this game's kills to the running total and saves it, so calling this twice for one
        // game counts those kills twice.
        overallResult.kills += gameResult.kills;
        SaveCore.SaveOverallResult(overallResult);
    }
    public void Unlock(string code)
    {
        unlockedItems.Unlock(code);
        SaveCore.SaveUnlockables(unlockedItems);
    }
    public void UnlockDragon(string code)
    {
        dragonEquip.Unlock(code);
        SaveCore.SaveDragonEquip(dragonEquip);
    }
    public void UnlockCostume(string code)
    {
        costumeEquip.Unlock(code);
        SaveCore.SaveCostumeEquip(costumeEquip);
    }
    public void EquipDragon(string code)
    {
        dragonEquip.Equip(code);
        SaveCore.SaveDragonEquip(dragonEquip);
    }
    public void EquipCostume(string code)
    {
        costumeEquip.Equip(code);
        SaveCore.SaveCostumeEquip(costumeEquip);
    }

    public int EarnCoinByRewardable(string code)
    {
        var config = Resources.Load<RewardablesConfig>("Data/Configurations/RewardablesConfig");
        var entryConfig = config.GetRewardableConfigByCode(code);
        if (entryConfig != null)
        {
            // Adds through the Coin property so that the balance is saved and OnCoinChanged fires.
            // Returns the coins granted, or 0 when the code has no rewardable entry.
            UserDataManager.Instance.Coin += entryConfig.coins;
            return entryConfig.coins;
        }
        else
        {
            Debug.Log("Missing Tools>Editor>Items>Rewardables: " + code);
        }
        return 0;
    }
}
