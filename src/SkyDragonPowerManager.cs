using System;
using UnityEngine;

public enum SkyDragonPowerType
{
    TailSwipe,
    Flame
}

public enum SkyDragonPowerState
{
    Inactive,
    Active
}

/// <summary>
/// The sky dragon gauge and power. The power is active from the call until the dragon has sent the
/// hero back down; the equipped dragon's code names its power.
/// </summary>
public class SkyDragonPowerManager : Manager<SkyDragonPowerManager>
{
    [SerializeField]
    private SkyDragonBehaviour skyDragon;
    private PlayerBehaviour playerBehaviour;

    internal int SkyDragonPowerAmount { get; set; }
    internal int SkyDragonPowerMaxAmount { get; set; }
    internal bool IsFullPower { get; set; }
    internal SkyDragonPowerState skyDragonPowerState;
    internal SkyDragonPowerType skyDragonPowerType;

    internal Transform SkyDragonTransform
    {
        get { return skyDragon.transform; }
    }

    internal void Initialize()
    {
        playerBehaviour = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>();
        Enum.TryParse(Singleton<UserDataManager>.Instance.dragonEquip.equippedItemCode, true, out skyDragonPowerType);
        skyDragonPowerState = SkyDragonPowerState.Inactive;
        skyDragon.Disable();
    }

    internal void SetSkyDragonPower()
    {
        skyDragonPowerState = SkyDragonPowerState.Active;
        skyDragon.gameObject.SetActive(true);
        skyDragon.skyDragonAnimator.SetTrigger("Power");
    }

    void Update()
    {
        if (skyDragonPowerState == SkyDragonPowerState.Active && !playerBehaviour.IsJumpedOut)
        {
            skyDragonPowerState = SkyDragonPowerState.Inactive;
            skyDragon.Disable();
        }
    }
}
