using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world: its code (as the world select names it), the key its score earns and its levels in order.
/// </summary>
public class WorldScriptableObject : ScriptableObject
{
    public string code;
    public int scoreNeededToGetKey;
    /// <summary>The unlockable that reaching scoreNeededToGetKey earns; empty for none.</summary>
    public string keyUnlockable = string.Empty;
    public List<LevelScriptableObject> levels;
}
