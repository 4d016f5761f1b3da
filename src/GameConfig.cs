using UnityEngine;

/// <summary>
/// The run's rules: health, reach, coins, the sky dragon gauge, revives and the health-recovery
/// score steps (default and per unlocked tier).
/// </summary>
public class GameConfig : ScriptableObject
{
    public int maxHealth;
    public float playerRange;
    public float coinChanceMultiplier;
    public int skyDragonPowerMaxAmount;
    public int skyDragonPowerGainPerHit;
    public int reviveCount;
    public int defaultScoreNeedToRecoverHealth;
    public int scoreNeedToRecoverHealth1;
    public int scoreNeedToRecoverHealth2;
    public int scoreNeedToRecoverHealth3;
    public int scoreNeedToRecoverHealth4;
}
