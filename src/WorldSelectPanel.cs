/*
 * Lets the player select or buy worlds. On Start, Load shows the equipped world's description and
 * connects every WorldSelectButton under the container to a click handler that acts on that
 * button's current state. The equipped world comes from the user's worldEquip, with the skyislands
 * config used when no config matches. Selecting saves the new equipped code, and unlocking spends
 * coins and saves the unlock; after either one, IdentifyState re-evaluates every button so that
 * only the equipped world shows as Active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TALDEVIO;

public class WorldSelectPanel : QGMonobehaviour
{
    public Text descriptionText;
    public GameObject container;
    private WorldSelectButton[] worldSelectButtons;
    public SelectWorldsConfig selectWorldsConfig;
    /// <summary>
    /// Looked up on every access, so it always reflects the latest equipped code. When that code
    /// has no config, the skyislands config is returned.
    /// </summary>
    public SelectWorldConfig ActiveWorldConfig
    {
        get
        {
            SelectWorldConfig config;
            config = selectWorldsConfig.GetSelectWorldConfigByCode(Singleton<UserDataManager>.Instance.worldEquip.equippedItemCode);
            if (config == null)
            {
                config = selectWorldsConfig.GetSelectWorldConfigByCode("skyislands");
            }
            return config;
        }
    }
    void Start()
    {
        Load();
    }

    void Load()
    {
        descriptionText.text = ActiveWorldConfig.description;
        GetComponent<Animator>().SetTrigger("TransitionIn");
        // The buttons are collected once here; Unlock and Select reuse this array to refresh their
        // states.
        worldSelectButtons = container.GetComponentsInChildren<WorldSelectButton>();

        for (int i = 0, count = worldSelectButtons.Length; i < count; i++)
        {
            WorldSelectButton worldSelectButton = worldSelectButtons[i];

            IdentifyState(worldSelectButton);

            // Each listener holds its own button and reads currentState at click time, so it
            // follows later state changes without adding listeners again. Clicks in the Active,
            // NoKey and Disabled states do nothing.
            worldSelectButton.GetComponent<Button>().onClick.AddListener(delegate
            {
                switch (worldSelectButton.currentState)
                {
                    case WorldSelectButtonState.Active:
                        break;
                    case WorldSelectButtonState.Selectable:
                        Select(worldSelectButton);
                        break;
                    case WorldSelectButtonState.Unlockable:
                        // Asks for confirmation, showing the world's title and price; only the
                        // confirm callback tries the purchase.
                        Singleton<GenericPopupManager>.Instance.Show(new PopupMessage("UNLOCK", worldSelectButton.config.title, worldSelectButton.config.costToUnlock.ToString(), null, false, "CANCEL"), delegate
                        {
                            RequestUnlock(worldSelectButton);
                        }, null, null, false, false);
                        break;
                    case WorldSelectButtonState.NoKey:
                        break;
                    case WorldSelectButtonState.Disabled:
                        break;
                }
            });
        }
    }

    void RequestUnlock(WorldSelectButton worldSelectButton)
    {
        // Coins are taken only when the balance covers the price. For example, 400 coins against a
        // cost of 500 shows the notenoughcoins popup and leaves the balance unchanged.
        if (Singleton<UserDataManager>.Instance.Coin < worldSelectButton.config.costToUnlock)
        {
            Singleton<GenericPopupManager>.Instance.Show("notenoughcoins", null, null, null, false);
        }
        else
        {
            Singleton<UserDataManager>.Instance.Coin -= worldSelectButton.config.costToUnlock;
            Unlock(worldSelectButton);
        }
    }

    void Unlock(WorldSelectButton worldSelectButton)
    {
        // Records and saves the unlock, then refreshes every button so that worlds depending on
        // this one can become Unlockable.
        Singleton<UserDataManager>.Instance.worldEquip.Unlock(worldSelectButton.config.code);
        SaveCore.SaveWorldEquip(Singleton<UserDataManager>.Instance.worldEquip);
        for (int i = 0, count = worldSelectButtons.Length; i < count; i++)
        {
            IdentifyState(worldSelectButtons[i]);
        }
    }

    void Select(WorldSelectButton worldSelectButton)
    {
        Singleton<UserDataManager>.Instance.worldEquip.equippedItemCode = worldSelectButton.config.code;
        SaveCore.SaveWorldEquip(Singleton<UserDataManager>.Instance.worldEquip);
        // The description is read again through ActiveWorldConfig after saving, so it shows the
        // newly chosen world.
        descriptionText.text = ActiveWorldConfig.description;
        GetComponent<Animator>().SetTrigger("TransitionIn");

        for (int i = 0, count = worldSelectButtons.Length; i < count; i++)
        {
            IdentifyState(worldSelectButtons[i]);
        }
    }

    void IdentifyState(WorldSelectButton worldSelectButton)
    {
        // The order of checks matters. Equipped comes first, then already unlocked, then a missing
        // required unlockable gives NoKey. A locked world whose required unlockable is owned is
        // Unlockable only if it needs no world or its required world is unlocked; otherwise it is
        // Disabled.
        if (worldSelectButton.config == ActiveWorldConfig)
        {
            worldSelectButton.ChangeState(WorldSelectButtonState.Active);
        }
        else if (Singleton<UserDataManager>.Instance.worldEquip.IsUnlocked(worldSelectButton.config.code))
        {
            worldSelectButton.ChangeState(WorldSelectButtonState.Selectable);
        }
        else if (!Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked(worldSelectButton.config.requiredUnlockable))
        {
            worldSelectButton.ChangeState(WorldSelectButtonState.NoKey);
        }
        else if (worldSelectButton.config.requiredWorld.Length <= 0 || Singleton<UserDataManager>.Instance.worldEquip.IsUnlocked(worldSelectButton.config.requiredWorld))
        {
            worldSelectButton.ChangeState(WorldSelectButtonState.Unlockable);
        }
        else
        {
            worldSelectButton.ChangeState(WorldSelectButtonState.Disabled);
        }
    }
}
