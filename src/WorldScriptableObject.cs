using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world: its code (as the world select names it) and its levels in order.
/// </summary>
public class WorldScriptableObject : ScriptableObject
{
    public string code;
    public int scoreNeededToGetKey;
    public List<LevelScriptableObject> levels;
}
