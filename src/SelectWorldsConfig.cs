using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world as the world select shows it. An empty requiredUnlockable or requiredWorld asks for
/// nothing.
/// </summary>
[Serializable]
public class SelectWorldConfig
{
    public string code;
    public string title;
    public string lockedTitle;
    public string description;
    public int costToUnlock;
    public string requiredUnlockable;
    public string requiredWorld;
}

public class SelectWorldsConfig : ScriptableObject
{
    public List<SelectWorldConfig> worlds;

    public SelectWorldConfig GetSelectWorldConfigByCode(string code)
    {
        return worlds.Find(w => w.code == code);
    }
}
