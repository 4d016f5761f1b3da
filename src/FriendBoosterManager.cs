/*
 * Keeps the friend booster data and the boosters chosen for a run, and survives scene loads so the
 * choice carries into gameplay. GameManager.Start walks chosenFriendBoosters in order. For each
 * entry it shows the booster's sprite in the matching gameplay slot and applies the booster's
 * effect to GameManager or SkyDragonPowerManager. A second copy of this manager destroys itself.
 */
using System.Collections.Generic;
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;

public class FriendBoosterManager : Manager<FriendBoosterManager>
{
  [SerializeField]
  private FriendBoosterEditorDatas friendBoosterDatas;
  private Dictionary<FriendBoosterType, FriendBoosterScriptableObject> _friendBoosterDictionary;
  internal List<FriendBoosterScriptableObject> chosenFriendBoosters = new List<FriendBoosterScriptableObject>();

  /// <summary>
  /// Built on first read from friendBoosterDatas, which must already be loaded. Two entries with
  /// the same friendType make Dictionary.Add throw.
  /// </summary>
  internal Dictionary<FriendBoosterType, FriendBoosterScriptableObject> friendBoosterDictionary
  {
    get
    {
      if (_friendBoosterDictionary == null)
      {
        _friendBoosterDictionary = new Dictionary<FriendBoosterType, FriendBoosterScriptableObject>();

        for (int i = 0; i < friendBoosterDatas.friends.Count; i++)
        {
          _friendBoosterDictionary.Add(friendBoosterDatas.friends[i].friendType, friendBoosterDatas.friends[i]);
        }
      }
      return _friendBoosterDictionary;
    }
  }

  private void Awake()
  {
    // Instance resolves to the first object found, so a copy arriving with a later scene load
    // destroys itself; Destroy takes effect at frame end, so the rest of Awake still runs.
    if (Instance != this)
    {
      Destroy(gameObject);
    }

    if (Instance == this)
    {
      DontDestroyOnLoad(gameObject);
    }

    if (friendBoosterDatas == null)
    {
      friendBoosterDatas = Resources.Load("Data/Editor Datas/Friend Editor Data", typeof(FriendBoosterEditorDatas)) as FriendBoosterEditorDatas;
    }
  }

  internal void AssignFriendBoostersSprites(FriendBoosterScriptableObject friend, int index)
  {
    var sprite = friend.friendImage;

    // Slot index matches the booster's position in chosenFriendBoosters; a booster without a
    // sprite leaves its slot unchanged.
    if (sprite)
    {
      Screen<GameplayScreen>.Instance.gameplayPanel.boosterContainer.transform.GetChild(index).gameObject.SetActive(true);
      Screen<GameplayScreen>.Instance.gameplayPanel.boosterContainer.transform.GetChild(index).GetComponent<Image>().sprite = sprite;
    }
  }

  internal void TransparentBoosterImage(FriendBoosterScriptableObject friend, int index)
  {
    // Alpha 90 of 255 leaves the slot image at roughly 35% opacity.
    Screen<GameplayScreen>.Instance.gameplayPanel.boosterContainer.transform.GetChild(index).GetComponent<Image>().color = new Color32(255, 255, 255, 90);
  }

  /// <summary>
  /// Effects stack across duplicates: two MoreCoins picks multiply CoinChanceMultiplier by 4. This
  /// must run before LevelManager reads the multiplier, and after GameManager sets the base values
  /// it modifies.
  /// </summary>
  internal void FriendBooster(FriendBoosterScriptableObject friend)
  {
    switch (friend.friendType)
    {
      case FriendBoosterType.MoreCoins:
        Manager<GameManager>.Instance.CoinChanceMultiplier *= 2;

        break;
      case FriendBoosterType.MorePower:
        Manager<GameManager>.Instance.SkyDragonPowerGainPerHit += 1;
        break;
      case FriendBoosterType.Shield:
        Manager<GameManager>.Instance.HasShield = true;
        break;
      case FriendBoosterType.FullPower:
        Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount = Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerMaxAmount;
        Manager<GameManager>.Instance.HasFullDragonPower = true;
        break;

      case FriendBoosterType.MoreHealth:
        Manager<GameManager>.Instance.PlayerMaxHealth += 2;
        Manager<GameManager>.Instance.HasMoreHealth = true;
        break;
    }
  }
}
