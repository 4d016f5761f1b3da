/*
 * Spawns enemies from both sides of the player in bursts, with a random rest between bursts. In
 * GameManager.Start, LevelManager.Initialize runs before Initialize here. It fills each spawner's
 * ranges and adds the level's enemies to enemyGroups. Initialize then rolls each side's first
 * burst size and rest time and pools every registered prefab. Each frame, once the intro and
 * tutorial are done and no level change is pending, each side counts its rest down and then tries
 * to spawn. A successful spawn takes an enemy type from LevelManager's cumulative chances and a
 * reused object from PoolManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnManager : Manager<EnemySpawnManager>
{
  private PlayerBehaviour playerBehaviour;
  internal SpawnerProperties leftSpawner = new SpawnerProperties();
  internal SpawnerProperties rightSpawner = new SpawnerProperties();
  /// <summary>
  /// Awake creates the three keys and LevelManager.SetCurrentLevel appends each level's enemies; in
  /// the code here the lists are only added to, so earlier levels' enemies stay eligible for
  /// picking.
  /// </summary>
  internal Dictionary<EnemyType, List<EnemyScriptableObject>> enemyGroups = new Dictionary<EnemyType, List<EnemyScriptableObject>>();

  private void Awake()
  {
    enemyGroups.Add(EnemyType.Small, new List<EnemyScriptableObject>());
    enemyGroups.Add(EnemyType.Medium, new List<EnemyScriptableObject>());
    enemyGroups.Add(EnemyType.Large, new List<EnemyScriptableObject>());
  }

  internal void Initialize()
  {
    playerBehaviour = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>();
    // Random.Range with ints excludes the upper bound, so the +1 makes maxSpawnCount reachable:
    // min 2, max 4 yields 2, 3 or 4.
    leftSpawner.willSpawnEnemyCount = Random.Range(leftSpawner.minSpawnCount, leftSpawner.maxSpawnCount + 1);
    rightSpawner.willSpawnEnemyCount = Random.Range(rightSpawner.minSpawnCount, rightSpawner.maxSpawnCount + 1);
    // Each side gets its own random first delay of 0 to 2 seconds.
    leftSpawner.restTime = Random.Range(0f, 2f);
    rightSpawner.restTime = Random.Range(0f, 2f);
    PoolEnemies();
  }

  private void PoolEnemies()
  {
    CreateEnemyPool(EnemyType.Small);
    CreateEnemyPool(EnemyType.Medium);
    CreateEnemyPool(EnemyType.Large);
  }

  /// <summary>
  /// The key check always passes for the three types added in Awake; each prefab gets a pool of 10
  /// objects.
  /// </summary>
  private void CreateEnemyPool(EnemyType enemyType)
  {
    if (enemyGroups.ContainsKey(enemyType))
    {
      for (int i = 0; i < enemyGroups[enemyType].Count; i++)
      {
        Manager<PoolManager>.Instance.CreatePool(enemyGroups[enemyType][i].enemyPrefab, 10);
      }
    }
  }

  // Update is called once per frame
  private void Update()
  {
    if (!playerBehaviour.IsIntroDone)
    {
      return;
    }

    if (!TutorialManager.IsTutorialDone)
    {
      return;
    }

    if (!Manager<LevelManager>.Instance.IsWaitingForNextLevel)
    {
      // restTime is reset only when a burst ends, so once it reaches zero a spawn is attempted
      // every frame until the burst finishes.
      if (leftSpawner.restTime <= 0)
      {
        LeftSpawn(Manager<EnemyManager>.Instance.Speed);
      }
      else
      {
        leftSpawner.restTime -= Time.deltaTime;
      }

      if (rightSpawner.restTime <= 0)
      {
        RightSpawn(Manager<EnemyManager>.Instance.Speed);
      }
      else
      {
        rightSpawner.restTime -= Time.deltaTime;
      }
    }
  }

  internal void LeftSpawn(float speed, float positionOffset = 12.0F)
  {
    // Only x is set, so y and z are zero: with the player at x 3 and the default offset 12, the
    // spawn point is x -9.
    Vector3 spawnPosition = Vector3.right * (playerBehaviour.PlayerControl.PlayerTransform.position.x - positionOffset);

    foreach (EnemyBehaviour enemy in Manager<EnemyManager>.Instance.Enemies)
    {
      Vector3 enemyPosition = enemy.EnemyTransform.position;

      // A fresh gap is rolled for every enemy checked, so the required spacing varies per enemy
      // and per frame.
      float distance = Random.Range(leftSpawner.minimumDistancePerSpawn, leftSpawner.maximumDistancePerSpawn);

      if (TutorialManager.IsTutorialDone)
      {
        // Any enemy too close to the spawn point, or already further left than it, cancels this
        // attempt; because restTime stays at zero it is retried next frame. The check only applies
        // once the tutorial is done.
        if (Vector3.Distance(enemyPosition, spawnPosition) < distance || enemyPosition.x < spawnPosition.x)
        {
          return;
        }
      }
    }

    // The burst ends on the attempt after the last spawn: with willSpawnEnemyCount 3, three
    // attempts spawn (count 0 to 3) and the fourth only starts the rest and rolls a new burst
    // size.
    if (leftSpawner.enemyCount >= leftSpawner.willSpawnEnemyCount)
    {
      leftSpawner.restTime = Random.Range(leftSpawner.minRestTime, leftSpawner.maxRestTime);
      leftSpawner.willSpawnEnemyCount = Random.Range(leftSpawner.minSpawnCount, leftSpawner.maxSpawnCount + 1);
      leftSpawner.enemyCount = 0;
    }
    else
    {
      SpawnEnemy(spawnPosition, EnemyDirection.GoingRight, speed);
      leftSpawner.enemyCount++;
    }
  }

  internal void RightSpawn(float speed, float positionOffset = 12.0F)
  {
    // Mirror of LeftSpawn: the point is offset to the right of the player and blocks on enemies
    // beyond it to the right.
    Vector3 spawnPosition = Vector3.right * (playerBehaviour.PlayerControl.PlayerTransform.position.x + positionOffset);

    foreach (EnemyBehaviour enemy in Manager<EnemyManager>.Instance.Enemies)
    {
      Vector3 enemyPosition = enemy.EnemyTransform.position;

      float distance = Random.Range(rightSpawner.minimumDistancePerSpawn, rightSpawner.maximumDistancePerSpawn);

      if (TutorialManager.IsTutorialDone)
      {
        if (Vector3.Distance(enemyPosition, spawnPosition) < distance || enemyPosition.x > spawnPosition.x)
        {
          return;
        }
      }
    }

    if (rightSpawner.enemyCount >= rightSpawner.willSpawnEnemyCount)
    {
      rightSpawner.restTime = Random.Range(rightSpawner.minRestTime, rightSpawner.maxRestTime);
      rightSpawner.willSpawnEnemyCount = Random.Range(rightSpawner.minSpawnCount, rightSpawner.maxSpawnCount + 1);
      rightSpawner.enemyCount = 0;
    }
    else
    {
      SpawnEnemy(spawnPosition, EnemyDirection.GoingLeft, speed);
      rightSpawner.enemyCount++;
    }
  }

  /// <summary>
  /// Picks a size band by comparing one roll against cumulative thresholds, then a random enemy
  /// from that band's group. With thresholds 0.5, 0.8 and 1.0, a roll of 0.65 picks Medium. If the
  /// thresholds sum below 1 and the roll is above the largest, nothing is chosen and nothing
  /// spawns. A band that can be hit needs at least one entry, since Random.Range(0, 0) gives index
  /// 0.
  /// </summary>
  private void SpawnEnemy(Vector3 spawnPosition, EnemyDirection enemyDirection, float speed)
  {
    EnemyScriptableObject enemySelected = null;

    var spawnChance = Random.value;

    if (Manager<LevelManager>.Instance.SmallEnemySpawnChance >= spawnChance)
    {
      enemySelected = enemyGroups[EnemyType.Small][Random.Range(0, enemyGroups[EnemyType.Small].Count)];
    }
    else if (Manager<LevelManager>.Instance.SmallEnemySpawnChance < spawnChance && Manager<LevelManager>.Instance.MediumEnemySpawnChance >= spawnChance)
    {
      enemySelected = enemyGroups[EnemyType.Medium][Random.Range(0, enemyGroups[EnemyType.Medium].Count)];
    }
    else if (Manager<LevelManager>.Instance.MediumEnemySpawnChance < spawnChance && Manager<LevelManager>.Instance.LargeEnemySpawnChance >= spawnChance)
    {
      enemySelected = enemyGroups[EnemyType.Large][Random.Range(0, enemyGroups[EnemyType.Large].Count)];
    }

    // UnityEngine.Object converts to false when null, so no spawn happens if no band matched.
    if (enemySelected)
    {
      var enemyPrefab = enemySelected.enemyPrefab;

      // The prefab's own position is added as an offset, so its authored height and depth are kept
      // on top of the x-only spawn point.
      var enemyObject = Manager<PoolManager>.Instance.ReuseEnemyObject(enemyPrefab, spawnPosition + enemyPrefab.transform.position, Quaternion.identity);
      var enemyBehaviour = enemyObject.GetComponent<EnemyBehaviour>();
      enemyBehaviour.Initialize(enemySelected.enemyName, enemySelected.enemyType, enemySelected.enemyScoreToGive);
      enemyBehaviour.EnemyDirection = enemyDirection;
      enemyBehaviour.Speed = speed;
    }
  }

  /// <summary>
  /// The min/max ranges are copied in by LevelManager for each level; restTime, willSpawnEnemyCount
  /// and enemyCount are this spawner's running burst state.
  /// </summary>
  [System.Serializable]
  public class SpawnerProperties
  {
    [SerializeField]
    internal float minRestTime;
    [SerializeField]
    internal float maxRestTime;
    [SerializeField]
    internal int minSpawnCount;
    [SerializeField]
    internal int maxSpawnCount;
    [SerializeField]
    internal float minimumDistancePerSpawn;
    [SerializeField]
    internal float maximumDistancePerSpawn;
    [SerializeField]
    internal float restTime = 0;
    [SerializeField]
    internal int willSpawnEnemyCount = 0;
    [SerializeField]
    internal int enemyCount = 0;
  }
}
