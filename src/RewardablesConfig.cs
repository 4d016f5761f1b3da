/*
 * Asset that lists code-to-coins entries, looked up by exact code match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The coins each rewardable code grants.
/// </summary>
public class RewardablesConfig : ScriptableObject
{
    [Serializable]
    public class RewardableConfig
    {
        public string code;
        public int coins;
    }

    public List<RewardableConfig> rewardables;

    public RewardableConfig GetRewardableConfigByCode(string code)
    {
        // Returns the first entry with that code, or null when none matches.
        return rewardables.Find(r => r.code == code);
    }
}
