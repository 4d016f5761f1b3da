/*
 * Checks single run rules by setting up exact situations rather than playing them out. Most tests
 * enter a run with Play.Returning().IntoRun() and call Quiet to stop the spawners and clear the
 * field. They then place enemies with Spawn at a set distance from the hero, or write state such
 * as ComboCounter or ScoreCounter directly and read back what the game derives from it. Each test
 * runs in Fresh.Run, so every singleton starts over.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules a run rests on: punches, enemies, spawning, levels, score, health and boosters.
/// </summary>
public class RunRulesTests
{
    /// <summary>
    /// Two quick taps must kill both the enemy at 2 and the one at 3.2: the second tap waits for
    /// the first attack to end, and the combo reaches 2. A left punch with nothing there misses,
    /// sets HadAttackMissed and drops the combo to 0; a later left hit clears the flag.
    /// </summary>
    [Fact]
    public void A_punch_during_an_attack_waits_its_turn_and_a_miss_resets_the_combo_once() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun().Quiet();
        var near = play.Spawn(2f);
        var far = play.Spawn(3.2f);
        play.Do("wait 0.1", "tap RightPunchButton", "tap RightPunchButton").Until(() => far.IsDead, 2);
        Assert.True(near.IsDead);
        Assert.Equal(2, GameManager.Instance.ComboCounter);

        play.Do("wait 1", "tap LeftPunchButton");
        Assert.Equal(0, GameManager.Instance.ComboCounter);
        Assert.True(play.Hero.HadAttackMissed);
        var left = play.Spawn(-2f);
        play.Do("wait 0.5", "tap LeftPunchButton").Until(() => left.IsDead, 2);
        Assert.False(play.Hero.HadAttackMissed);
        play.NoErrors();
    });

    /// <summary>
    /// Two enemies start at 4 and 5 and walk at speed 2. Once the first is in range the second
    /// stays more than 1.5 units behind it, and the hero keeps 3 health until the first attack
    /// lands 1.5 to 2.2 s later.
    /// </summary>
    [Fact]
    public void Enemies_queue_behind_each_other_and_attack_after_a_second_and_a_half_in_range() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun().Quiet();
        var first = play.Spawn(4f, 2);
        var second = play.Spawn(5f, 2);
        play.Until(() => first.IsPlayerInRange, 3);
        float reached = Time.time;
        play.Do("wait 1");
        Assert.True(second.transform.position.x - first.transform.position.x > 1.5f);
        Assert.Equal(3, play.Hero.PlayerHealth);
        play.Until(() => play.Hero.PlayerHealth == 2, 2);
        Assert.InRange(Time.time - reached, 1.5f, 2.2f);
        play.NoErrors();
    });

    /// <summary>
    /// The spawner is disabled so that only these calls spawn. With willSpawnEnemyCount forced to
    /// 2, a third RightSpawn adds nothing, resets enemyCount, and draws a new rest time and batch
    /// size from the level's ranges.
    /// </summary>
    [Fact]
    public void Spawners_send_batches_between_the_level_counts_and_then_rest() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun();
        var spawner = EnemySpawnManager.Instance;
        var level = WorldManager.Instance.CurrentWorld.levels[0];
        Assert.InRange(spawner.rightSpawner.willSpawnEnemyCount, level.minSpawnCount, level.maxSpawnCount);
        spawner.enabled = false;
        spawner.rightSpawner.enemyCount = 0;
        spawner.rightSpawner.willSpawnEnemyCount = 2;
        int before = play.Enemies.Count();
        spawner.RightSpawn(0, 100);
        spawner.RightSpawn(0, 200);
        Assert.Equal(before + 2, play.Enemies.Count());
        spawner.RightSpawn(0, 300);
        Assert.Equal(before + 2, play.Enemies.Count());
        Assert.Equal(0, spawner.rightSpawner.enemyCount);
        Assert.InRange(spawner.rightSpawner.restTime, level.minRestTime, level.maxRestTime);
        Assert.InRange(spawner.rightSpawner.willSpawnEnemyCount, level.minSpawnCount, level.maxSpawnCount);
        play.NoErrors();
    });

    /// <summary>
    /// Enemies from every later level are added to the groups so that all sizes can be drawn. The
    /// chances act as cumulative thresholds: small 0, medium 0.5 and large 1 leave no room for
    /// small, so 40 spawns, each 20 + i units out, must give medium and large only.
    /// </summary>
    [Fact]
    public void Spawn_chances_pick_enemy_sizes_by_cumulative_thresholds() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun().Quiet();
        var levels = LevelManager.Instance;
        foreach (var level in WorldManager.Instance.CurrentWorld.levels.Skip(1)) foreach (var enemy in level.enemiesToSpawn) EnemySpawnManager.Instance.enemyGroups[enemy.enemyType].Add(enemy);
        levels.Set("SmallEnemySpawnChance", 0f).Set("MediumEnemySpawnChance", 0.5f).Set("LargeEnemySpawnChance", 1f);
        var types = Enumerable.Range(0, 40).Select(i => play.Spawn(20 + i).EnemyType).ToList();
        Assert.DoesNotContain(EnemyType.Small, types);
        Assert.Contains(EnemyType.Medium, types);
        Assert.Contains(EnemyType.Large, types);
        play.NoErrors();
    });

    /// <summary>
    /// The level timer runs out within 30.5 s, but the level stays at 1 while one enemy is alive.
    /// Removing it moves the game to level 2 within 0.1 s, with speed 2.5 and medium enemies added.
    /// </summary>
    [Fact]
    public void A_level_ends_on_its_timer_but_changes_only_once_the_field_is_clear() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun().Quiet();
        var enemy = play.Spawn(3f);
        play.Do("wait 30.5");
        Assert.True(LevelManager.Instance.IsWaitingForNextLevel);
        Assert.Equal(1, LevelManager.Instance.CurrentLevelID);
        enemy.Disable();
        play.Do("wait 0.1");
        Assert.Equal(2, LevelManager.Instance.CurrentLevelID);
        Assert.Equal("Sky Islands 2", LevelManager.Instance.CurrentLevelName);
        Assert.Equal(2.5f, EnemyManager.Instance.Speed);
        Assert.NotEmpty(EnemySpawnManager.Instance.enemyGroups[EnemyType.Medium]);
        play.NoErrors();
    });

    /// <summary>
    /// A base-10 small enemy gives 10 at combo 20, 20 at combo 21 and 30, and 30 at combo 31, so
    /// each boost starts just above its threshold. The multiplier label reads 3 after the last.
    /// </summary>
    [Fact]
    public void Kills_score_double_above_combo_20_and_triple_above_30() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun().Quiet();
        foreach (var (combo, score) in new[] { (20, 10), (21, 20), (30, 20), (31, 30) })
        {
            GameManager.Instance.ComboCounter = combo;
            var enemy = play.Spawn(30);
            enemy.Initialize("Small", EnemyType.Small, 10);
            Assert.Equal(score, enemy.ScoreToGive);
        }
        Assert.Equal("3", play.Text("ScoreMultiplierText"));
        play.NoErrors();
    });

    /// <summary>
    /// With a 100-point step, health comes back only at each milestone: 90 gives nothing, 100
    /// raises 1 to 2, 150 gives nothing, 200 raises it to 3, and 300 leaves it at the maximum of 3.
    /// With both recovery tiers unlocked, the next run needs only 60.
    /// </summary>
    [Fact]
    public void Health_comes_back_at_each_score_milestone_and_recovery_tiers_shorten_the_step() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun().Quiet();
        var game = GameManager.Instance;
        play.Hero.PlayerHealth = 1;
        game.ScoreCounter = 90;
        Assert.Equal(1, play.Hero.PlayerHealth);
        game.ScoreCounter = 100;
        Assert.Equal(2, play.Hero.PlayerHealth);
        game.ScoreCounter = 150;
        Assert.Equal(2, play.Hero.PlayerHealth);
        game.ScoreCounter = 200;
        Assert.Equal(3, play.Hero.PlayerHealth);
        game.ScoreCounter = 300;
        Assert.Equal(3, play.Hero.PlayerHealth);

        UserDataManager.Instance.Unlock("healthrecovery1");
        UserDataManager.Instance.Unlock("healthrecovery2");
        play.Do("tap OptionsButton", "tap RetryButton", "wait 1", "tap PlayButton", "wait 1");
        play.Until(() => play.Hero.IsIntroDone);
        Assert.Equal(60, GameManager.Instance.ScoreNeedToRecoverHealth);
        play.NoErrors();
    });

    /// <summary>
    /// The Honey costume starts the run with 4 health. The shield absorbs the first hit and is then
    /// gone, and the second hit costs 1. With Dark equipped before the retry, a single kill raises
    /// the combo to 2.
    /// </summary>
    [Fact]
    public void The_shield_takes_the_first_hit_and_costumes_change_the_run() => Fresh.Run(() =>
    {
        var costume = SaveCore.GetCostumeEquip();
        costume.Equip("Honey");
        SaveCore.SaveCostumeEquip(costume);
        var play = Play.Returning(200).Do("tap PlayButton", "wait 1", "tap ShieldBooster", "tap PlayButton", "wait 1");
        play.Until(() => play.Hero.IsIntroDone);
        Assert.Equal(4, play.Hero.PlayerHealth);
        play.Hero.TakeDamage(1);
        Assert.Equal(4, play.Hero.PlayerHealth);
        Assert.False(GameManager.Instance.HasShield);
        play.Hero.TakeDamage(1);
        Assert.Equal(3, play.Hero.PlayerHealth);

        UserDataManager.Instance.EquipCostume("Dark");
        play.Do("tap OptionsButton", "tap RetryButton", "wait 1", "tap PlayButton", "wait 1").Until(() => play.Hero.IsIntroDone).Quiet();
        var enemy = play.Spawn(2f);
        play.Do("wait 0.1", "tap RightPunchButton").Until(() => enemy.IsDead, 1);
        Assert.Equal(2, GameManager.Instance.ComboCounter);
        play.NoErrors();
    });

    /// <summary>
    /// With the hero dead and the revive offer open, a pause and resume must not start the
    /// countdown, and the revive button stays.
    /// </summary>
    [Fact]
    public void The_app_going_to_the_background_does_not_pause_while_the_revive_ad_may_show() => Fresh.Run(() =>
    {
        var play = Play.Returning().IntoRun().Quiet();
        play.Hero.PlayerHealth = 0;
        play.Until(() => play.CanTap("ReviveButton"), 5).Do("pause", "resume", "wait 1");
        Assert.Null(play.Text("CountdownText"));
        Assert.True(play.CanTap("ReviveButton"));
        play.NoErrors();
    });
}
