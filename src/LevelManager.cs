/*
 * Steps through the current world's levels on a timer. Initialize falls back to world 1 if no
 * world is set and loads level 1. SetCurrentLevel copies a level's settings into itself,
 * EnemyManager, both spawners and the enemy groups. Update counts the level time down, then raises
 * IsWaitingForNextLevel, which stops EnemySpawnManager from spawning. Once no enemies remain it
 * advances; the last level never counts down.
 */
using UnityEngine;

public class LevelManager : Manager<LevelManager>
{
  private LevelScriptableObject currentLevel;
  private float levelTransitionSeconds;

  internal int CurrentLevelID { get; private set; }
  internal string CurrentLevelName { get; private set; }
  internal float TimeToNextLevel { get; private set; }
  internal float EnemyCoinChance { get; private set; }
  internal float SmallEnemySpawnChance { get; private set; }
  internal float MediumEnemySpawnChance { get; private set; }
  internal float LargeEnemySpawnChance { get; private set; }
  internal bool IsWaitingForNextLevel { get; private set; }
  internal bool EnemyDoesntAttack { get; private set; }

  internal void Initialize()
  {
    if (Singleton<WorldManager>.Instance.CurrentWorldID <= 0)
    {
      Singleton<WorldManager>.Instance.SetCurrentWorld(1);
    }

    CurrentLevelID = 1;
    SetCurrentLevel(CurrentLevelID);
  }

  private void SetCurrentLevel(int levelID)
  {
    // IDs past the end clamp to the last level: with 5 levels, ID 7 gives index 4 and ID 1 gives
    // index 0.
    var levelIndex = (levelID > Singleton<WorldManager>.Instance.CurrentWorld.levels.Count) ? Singleton<WorldManager>.Instance.CurrentWorld.levels.Count - 1 : levelID - 1;
    currentLevel = Singleton<WorldManager>.Instance.CurrentWorld.levels[levelIndex];

    CurrentLevelName = currentLevel.levelTitle;
    TimeToNextLevel = currentLevel.timeToNextLevel;

    Manager<EnemyManager>.Instance.Speed = currentLevel.enemySpeed;

    // Percent to fraction, scaled by the booster multiplier: 20 × 0.01 × 2 = 0.4.
    EnemyCoinChance = (currentLevel.enemyCoinChance * 0.01f) * Manager<GameManager>.Instance.CoinChanceMultiplier;

    // Thresholds are cumulative for EnemySpawnManager.SpawnEnemy: chances 50, 30 and 20 give 0.5,
    // 0.8 and 1.0.
    SmallEnemySpawnChance = currentLevel.smallEnemyChance * 0.01f;
    MediumEnemySpawnChance = (currentLevel.mediumEnemyChance + currentLevel.smallEnemyChance) * 0.01f;
    LargeEnemySpawnChance = (currentLevel.largeEnemyChance + currentLevel.mediumEnemyChance + currentLevel.smallEnemyChance) * 0.01f;

    EnemyDoesntAttack = currentLevel.enemyDoesntAttack;

    SetSpawnerProperties(Manager<EnemySpawnManager>.Instance.leftSpawner);
    SetSpawnerProperties(Manager<EnemySpawnManager>.Instance.rightSpawner);

    for (int i = 0; i < currentLevel.enemiesToSpawn.Count; i++)
    {
      var enemy = currentLevel.enemiesToSpawn[i];
      Manager<EnemySpawnManager>.Instance.enemyGroups[enemy.enemyType].Add(enemy);
    }
  }

  private void SetSpawnerProperties(EnemySpawnManager.SpawnerProperties spawnerProperty)
  {
    spawnerProperty.minRestTime = currentLevel.minRestTime;
    spawnerProperty.maxRestTime = currentLevel.maxRestTime;
    spawnerProperty.minSpawnCount = currentLevel.minSpawnCount;
    spawnerProperty.maxSpawnCount = currentLevel.maxSpawnCount;
    spawnerProperty.minimumDistancePerSpawn = currentLevel.minDistancePerSpawn;
    spawnerProperty.maximumDistancePerSpawn = currentLevel.maxDistancePerSpawn;
  }

  void Update()
  {
    if (!TutorialManager.IsTutorialDone)
    {
      return;
    }

    // True for every level except the last, so the final level runs until something else ends it.
    if (Singleton<WorldManager>.Instance.CurrentWorld.levels.IndexOf(currentLevel) + 1 < Singleton<WorldManager>.Instance.CurrentWorld.levels.Count)
    {
      if (TimeToNextLevel > 0)
      {
        TimeToNextLevel -= Time.deltaTime;
      }
      else
      {
        TimeToNextLevel = 0;
        IsWaitingForNextLevel = true;

        // The flag stays raised and the check repeats each frame until every enemy is gone.
        if (Manager<EnemyManager>.Instance.Enemies.Count > 0)
        {
          return;
        }

        IsWaitingForNextLevel = false;

        CurrentLevelID++;
        SetCurrentLevel(CurrentLevelID);
      }
    }
  }
}
