using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level of a world. Chances are percentages; spawn counts and distances apply to each side.
/// </summary>
public class LevelScriptableObject : ScriptableObject
{
    public string levelTitle;
    public float timeToNextLevel;
    public float enemySpeed;
    public float enemyCoinChance;
    public float smallEnemyChance;
    public float mediumEnemyChance;
    public float largeEnemyChance;
    public bool enemyDoesntAttack;
    public float minRestTime;
    public float maxRestTime;
    public int minSpawnCount;
    public int maxSpawnCount;
    public float minDistancePerSpawn;
    public float maxDistancePerSpawn;
    public List<EnemyScriptableObject> enemiesToSpawn;
}
