/*
 * Asset that lists the friend booster definitions as one collection.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendBoosterEditorDatas : ScriptableObject
{
    public List<FriendBoosterScriptableObject> friends;
}
