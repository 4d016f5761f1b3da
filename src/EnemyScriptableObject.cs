using UnityEngine;

public enum EnemyType
{
    Small,
    Medium,
    Large
}

/// <summary>
/// The way an enemy walks: GoingRight comes from the left.
/// </summary>
public enum EnemyDirection
{
    GoingRight,
    GoingLeft
}

public class EnemyScriptableObject : ScriptableObject
{
    public EnemyType enemyType;
    public GameObject enemyPrefab;
    public string enemyName;
    public int enemyScoreToGive;
}
