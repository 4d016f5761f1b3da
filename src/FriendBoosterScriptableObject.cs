/*
 * Defines the friend booster kinds, and an asset that holds one booster's type, image, cost, name
 * and description.
 */
using UnityEngine;

public enum FriendBoosterType
{
    MoreCoins,
    MorePower,
    Shield,
    FullPower,
    MoreHealth
}

public class FriendBoosterScriptableObject : ScriptableObject
{
    public FriendBoosterType friendType;
    public Sprite friendImage;
    public int friendCost;
    public string friendName;
    public string friendDesc;
}
