/*
 * Sets up a run. Start loads base values from GameConfig, then applies costume bonuses and friend
 * boosters on top. It initialises the other managers in a fixed order and picks the score interval
 * for regaining health from the highest unlocked recovery tier. The ScoreCounter setter unlocks
 * the world key and grants health each time the score crosses the next recovery threshold.
 */
using UnityEngine;

public class GameManager : Manager<GameManager>
{
  private GameConfig gameConfig;
  private PlayerController playerControl;

  private int scoreCounter;

  internal MaskInt Coins;

  void Awake()
  {
    // Loaded in Awake so Start and other managers can read GameConfig afterwards.
    gameConfig = Resources.Load("Data/Game Config/GameConfig", typeof(GameConfig)) as GameConfig;

    playerControl = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
  }

  void Start()
  {
    UI.Abstract.Screen<GameplayScreen>.Instance.gameplayPanel.ResetData();

    PlayerMaxHealth = gameConfig.maxHealth;
    PlayerRange = gameConfig.playerRange;

    ComboMultiplier = 1;

    // Only Dark (combo multiplier 2) and Honey (one extra max health) change values; the other
    // costumes keep the defaults.
    switch (Manager<CostumeSwapper>.Instance.equippedCostume)
    {
      case EquippedCostume.Normal:
        break;

      case EquippedCostume.Dark:
        ComboMultiplier = 2;
        break;

      case EquippedCostume.Honey:
        PlayerMaxHealth += 1;
        break;

      case EquippedCostume.Hyacinth:
        break;

      case EquippedCostume.Sunset:
        break;

      case EquippedCostume.Light:
        break;
    }

    // Base values must be set before the booster loop, which multiplies or overwrites them.
    // FullPower reads the max power set on the next line.
    CoinChanceMultiplier = gameConfig.coinChanceMultiplier;

    Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerMaxAmount = gameConfig.skyDragonPowerMaxAmount;
    SkyDragonPowerGainPerHit = gameConfig.skyDragonPowerGainPerHit;

    // Cleared here so only a Shield booster in this run can turn it on.
    HasShield = false;
    if (Manager<FriendBoosterManager>.Instance)
    {
      for (int i = 0; i < Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Count; i++)
      {
        Manager<FriendBoosterManager>.Instance.AssignFriendBoostersSprites(Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i], i);
        Manager<FriendBoosterManager>.Instance.FriendBooster(Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i]);
      }
    }

    // LevelManager must initialise before EnemySpawnManager, whose burst sizes read the ranges
    // LevelManager copies into the spawners. LevelManager also reads the booster-adjusted
    // CoinChanceMultiplier.
    playerControl.Initialize();
    Manager<LevelManager>.Instance.Initialize();
    Manager<CameraController>.Instance.Initialize();
    Manager<EnemySpawnManager>.Instance.Initialize();
    Manager<SkyDragonPowerManager>.Instance.Initialize();

    DefaultScoreNeedToRecoverHealth = gameConfig.defaultScoreNeedToRecoverHealth;

    // The highest unlocked tier wins whatever lower tiers are unlocked: with tiers 1 and 3
    // unlocked, the tier 3 value applies. With none, the config default stays.
    if (Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery1") && !Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery2") && !Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery3") && !Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery4"))
    {
      DefaultScoreNeedToRecoverHealth = gameConfig.scoreNeedToRecoverHealth1;
    }
    else if (Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery2") && !Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery3") && !Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery4"))
    {
      DefaultScoreNeedToRecoverHealth = gameConfig.scoreNeedToRecoverHealth2;
    }
    else if (Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery3") && !Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery4"))
    {
      DefaultScoreNeedToRecoverHealth = gameConfig.scoreNeedToRecoverHealth3;
    }
    else if (Singleton<UserDataManager>.Instance.unlockedItems.IsUnlocked("healthrecovery4"))
    {
      DefaultScoreNeedToRecoverHealth = gameConfig.scoreNeedToRecoverHealth4;
    }

    ScoreNeedToRecoverHealth = DefaultScoreNeedToRecoverHealth;

    Manager<CameraController>.Instance.EnableWorldUICamera(false);

    Manager<CameraController>.Instance.ChangeFov(40, 0);
    Manager<CameraController>.Instance.ChangeFov(20, 4);
  }

  internal int PlayerMaxHealth { get; set; }
  internal float PlayerRange { get; private set; }
  internal int ScoreCounter
  {
    get { return scoreCounter; }
    set
    {
      scoreCounter = value;

      // Runs on every assignment at or above the key score, so Unlock may be called repeatedly.
      if (scoreCounter >= Singleton<WorldManager>.Instance.ScoreNeededToGetKey)
      {
        Singleton<UserDataManager>.Instance.Unlock(Singleton<WorldManager>.Instance.CurrentWorld.keyUnlockable);
      }

      // With an interval of 50: score 50 gives +1 health and moves the threshold to 100. One
      // assignment that jumps past several thresholds still grants only one health. AddHealth
      // receives the health value before the increment.
      if (scoreCounter > 0 && scoreCounter >= ScoreNeedToRecoverHealth)
      {
        // NOTE: Added plus 1 health when passed reach the score needed
        UI.Abstract.Screen<GameplayScreen>.Instance.gameplayPanel.AddHealth(playerControl.PlayerBehaviour.PlayerHealth);
        playerControl.PlayerBehaviour.PlayerHealth++;

        ScoreNeedToRecoverHealth += DefaultScoreNeedToRecoverHealth;
      }
    }
  }

  internal GameConfig GameConfig
  {
    get { return gameConfig; }
  }

  internal int ComboCounter { get; set; }

  internal int DefaultScoreNeedToRecoverHealth { get; private set; }

  internal int ScoreNeedToRecoverHealth { get; private set; }
  internal int ComboMultiplier { get; set; }
  internal float CoinChanceMultiplier { get; set; }
  internal int SkyDragonPowerGainPerHit { get; set; }
  internal bool HasShield { get; set; }
  internal bool HasMoreHealth { get; set; }
  internal bool HasFullDragonPower { get; set; }
}
