using UI.Abstract;
using UnityEngine;

/// <summary>
/// The first run's tutorial. Steps 4, 7 and 11 wait for the enemies they spawn to come in reach,
/// then stop them and show; step 13's enemy shows its own step when it reaches the hero; the other
/// steps are read and passed with the next button. Enemies stay stopped through steps 14 and 15.
/// </summary>
public class TutorialManager : Manager<TutorialManager>
{
    internal const int RightPunchStep = 4, LeftPunchStep = 7, SkyDragonStep = 11, EnemyReachesStep = 13, LastLeftPunchStep = 15;

    public static bool IsTutorialDone
    {
        get { return PlayerPrefs.GetInt("TutorialDone", 0) == 1; }
        set { PlayerPrefs.SetInt("TutorialDone", value ? 1 : 0); }
    }

    public static bool IsTutorialPayoutDone
    {
        get { return PlayerPrefs.GetInt("TutorialPayoutDone", 0) == 1; }
        set { PlayerPrefs.SetInt("TutorialPayoutDone", value ? 1 : 0); }
    }

    internal bool IsStopEnemy { get; set; }

    bool waitLeft, waitRight;

    internal void BeginStep(int index)
    {
        var screen = Screen<TutorialScreen>.Instance;
        var panel = Screen<GameplayScreen>.Instance.gameplayPanel;
        IsStopEnemy = index == EnemyReachesStep + 1 || index == LastLeftPunchStep;
        waitLeft = index == LeftPunchStep || index == SkyDragonStep;
        waitRight = index == RightPunchStep || index == SkyDragonStep;
        if (waitLeft || index == EnemyReachesStep)
        {
            Spawn(EnemyDirection.GoingRight);
        }
        if (waitRight)
        {
            Spawn(EnemyDirection.GoingLeft);
        }

        bool isActionStep = waitLeft || waitRight || index == EnemyReachesStep || index == LastLeftPunchStep;
        screen.nextTutorialButton.SetActive(!isActionStep);
        if (index == LastLeftPunchStep)
        {
            panel.SpawnLeftAttackButtonTutorialParticle();
        }
        if (!waitLeft && !waitRight && index != EnemyReachesStep)
        {
            screen.ShowTutorial(index);
        }
    }

    void Update()
    {
        if (!waitLeft && !waitRight)
        {
            return;
        }
        var control = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        if ((waitLeft && !control.LeftRangeProperties.EnemyTargetTransform) || (waitRight && !control.RightRangeProperties.EnemyTargetTransform))
        {
            return;
        }
        var panel = Screen<GameplayScreen>.Instance.gameplayPanel;
        if (waitLeft && !waitRight)
        {
            panel.SpawnLeftAttackButtonTutorialParticle();
        }
        if (waitRight && !waitLeft)
        {
            panel.SpawnRightAttackButtonTutorialParticle();
        }
        waitLeft = waitRight = false;
        IsStopEnemy = true;
        Screen<TutorialScreen>.Instance.ShowTutorial(Screen<TutorialScreen>.Instance.CurrentTutorialIndex);
    }

    /// <summary>
    /// A spawner may first close its batch without spawning, so it is asked twice at most.
    /// </summary>
    void Spawn(EnemyDirection direction)
    {
        var enemies = Manager<EnemyManager>.Instance;
        int count = enemies.Enemies.Count;
        for (int i = 0; i < 2 && enemies.Enemies.Count == count; i++)
        {
            if (direction == EnemyDirection.GoingRight)
            {
                Manager<EnemySpawnManager>.Instance.LeftSpawn(enemies.Speed);
            }
            else
            {
                Manager<EnemySpawnManager>.Instance.RightSpawn(enemies.Speed);
            }
        }
    }

    internal void FinishTutorial()
    {
        IsStopEnemy = false;
        IsTutorialDone = true;
    }
}
