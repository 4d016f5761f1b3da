/*
 * Turns left and right punch input into dashes at the nearest enemy on that side, or into a miss
 * when no target is in reach. Each frame, Update scans the enemies to pick one target per side and
 * size the range indicators, then counts down the attack cooldown or the stun that PlayerBehaviour
 * sets. Presses that arrive while attacking, hurt, missed, jumping or landing go into
 * directionQueue. The queue is drained one press at a time when CharacterBehaviour reports an
 * attack completed, or when a miss or stun recovers. A hit moves the player over 0.2 seconds, then
 * applies damage, combo, score and sky dragon power.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UI.Abstract;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private GameObject leftRangeFists;

    [SerializeField]
    private GameObject rightRangeFists;

    [SerializeField]
    internal GameObject shieldParticle;

    [SerializeField]
    private CameraShakeManager.ShakeProperties playerHitShakeProperties;

    internal Transform PlayerTransform { get; private set; }

    internal PlayerRangeProperties LeftRangeProperties { get; private set; }

    internal PlayerRangeProperties RightRangeProperties { get; private set; }

    internal PlayerBehaviour PlayerBehaviour => playerBehaviour;

    /// <summary>
    /// Base reach in world units, taken from GameManager, or 3.5 when that value is zero or less; a
    /// side's Range grows past it only to cover its current target.
    /// </summary>
    internal float PlayerRange { get; private set; }

    /// <summary>
    /// True from the land-completed event until the land-recover event, and for one second after a
    /// revive.
    /// </summary>
    internal bool HasLanded { get; set; }

    private int defaultDamagePerHit = 1;
    /// <summary>
    /// Chance of slow motion on a finishing blow, compared against Random.value in the range 0 to
    /// 1.
    /// </summary>
    private float slowMotionChance = 0.05f;

    private PlayerBehaviour playerBehaviour;
    /// <summary>
    /// Pending punch directions, played oldest first as each attack ends or a miss or stun
    /// recovers.
    /// </summary>
    private Queue<PlayerBehaviour.CharacterDirection> directionQueue;

    /// <summary>
    /// Makes the sky dragon panel refresh once, on the first live frame after the intro.
    /// </summary>
    private bool hasUpdatedSkyDragonPower;

    /// <summary>
    /// Targeting state for one side: the current target, the UI bar showing the reach, the reach
    /// length in world units, and the world x where that reach ends.
    /// </summary>
    [System.Serializable]
    internal class PlayerRangeProperties
    {
        internal Transform EnemyTargetTransform { get; set; }

        internal RectTransform RangeIndicator { get; set; }

        internal float Range { get; set; }

        internal float Reach { get; set; }
    }

    private void Awake()
    {
        PlayerTransform = transform;
        playerBehaviour = GetComponent<PlayerBehaviour>();

        LeftRangeProperties = new PlayerRangeProperties();
        RightRangeProperties = new PlayerRangeProperties();

        // Indicators are found by child path: child 1, then child 0 for left or 1 for right, then
        // its first child; changing the hierarchy breaks these lookups.
        LeftRangeProperties.RangeIndicator = PlayerTransform.GetChild(1).GetChild(0).GetChild(0).GetComponent<RectTransform>();
        RightRangeProperties.RangeIndicator = PlayerTransform.GetChild(1).GetChild(1).GetChild(0).GetComponent<RectTransform>();

        directionQueue = new Queue<PlayerBehaviour.CharacterDirection>();
    }

    /// <summary>
    /// PlayerBehaviour.Initialize runs first because it assigns CharacterBehaviour, whose events
    /// are subscribed below.
    /// </summary>
    internal void Initialize()
    {
        playerBehaviour.Initialize();

        PlayerRange = Manager<GameManager>.Instance.PlayerRange <= 0 ?
            3.5f : Manager<GameManager>.Instance.PlayerRange;

        LeftRangeProperties.Range = RightRangeProperties.Range =
            PlayerRange;

        playerBehaviour.CharacterBehaviour.OnAttackCompletedEvent += OnAttackCompleted;
        playerBehaviour.CharacterBehaviour.OnLandCompletedEvent += OnLandCompleted;
        playerBehaviour.CharacterBehaviour.OnLandRecoverCompletedEvent += OnLandRecover;
    }

    /// <summary>
    /// Assumes Initialize has run, since CharacterBehaviour is only set there.
    /// </summary>
    private void OnDisable()
    {
        playerBehaviour.CharacterBehaviour.OnAttackCompletedEvent -= OnAttackCompleted;
        playerBehaviour.CharacterBehaviour.OnLandCompletedEvent -= OnLandCompleted;
        playerBehaviour.CharacterBehaviour.OnLandRecoverCompletedEvent -= OnLandRecover;
    }

    private void Update()
    {
        // Targeting runs every frame, even during the intro and after death, so indicators and
        // fists stay current; each indicator's width equals its side's range.
        CheckEnemyDistance();

        LeftRangeProperties.RangeIndicator.sizeDelta = new Vector2(
            LeftRangeProperties.Range, 0);
        RightRangeProperties.RangeIndicator.sizeDelta = new Vector2(
            RightRangeProperties.Range, 0);

        if (playerBehaviour.IsIntroDone)
        {
            // Once Death is set, cooldown and stun stop counting until the revive rebinds the
            // Animator.
            if (playerBehaviour.CharacterAnimator.GetBool("Death"))
            {
                return;
            }

            if (hasUpdatedSkyDragonPower == false)
            {
                SkyDragonPanel.Instance.UpdateSkyDragonPowerAmount(
                    Manager<SkyDragonPowerManager>.Instance.SkyDragonPowerAmount, null);

                hasUpdatedSkyDragonPower = true;
            }

            if (!playerBehaviour.IsHurt)
            {
                // The cooldown only counts down while not hurt; once it has run out, a pending
                // miss recovery runs.
                if (playerBehaviour.AttackCooldown > 0)
                {
                    playerBehaviour.AttackCooldown -= Time.deltaTime;
                }
                else
                {
                    if (playerBehaviour.IsAttackMissed) // currently missed 1 hit, recovering
                    {
                        playerBehaviour.IsAttackMissed = false;

                        OnRecoverMissed();
                    }
                }
            }
            else
            {
                // StunTime drops by frame time until it reaches zero, which ends the hurt state
                // and lets a queued punch play; 0.75 seconds at 60 frames per second lasts about
                // 45 frames.
                if (playerBehaviour.StunTime <= 0)
                {
                    playerBehaviour.StunTime = 0;
                    playerBehaviour.IsHurt = false;

                    OnRecoverHurt();
                }
                else
                {
                    playerBehaviour.StunTime -= Time.deltaTime;
                }
            }
        }
        else
        {
            // Gameplay starts when the Animator's transition named introDone is under way: the
            // world UI camera returns, the tutorial starts and the shield effect matches the
            // shield state.
            if (playerBehaviour.CharacterAnimator.GetAnimatorTransitionInfo(0).IsUserName("introDone"))
            {
                Manager<CameraController>.Instance.EnableWorldUICamera(true);
                Manager<CameraController>.Instance.ChangeFov(40, 0.5f);

                playerBehaviour.IsIntroDone = true;

                TutorialScreen.Instance.StartTutorial();

                shieldParticle.SetActive(Manager<GameManager>.Instance.HasShield);
            }
        }
    }

    internal void LeftPunch()
    {
        CheckQueue(PlayerBehaviour.CharacterDirection.Left);
    }

    internal void RightPunch()
    {
        CheckQueue(PlayerBehaviour.CharacterDirection.Right);
    }

    /// <summary>
    /// Chooses between buffering and attacking; nothing happens before the intro ends. While hurt,
    /// missed, jumping or landing, the queue is reset to hold only this press. While attacking,
    /// presses pile up; if not attacking but presses remain, the queue is reset to this one. From
    /// idle with an empty queue the attack plays at once, and in any other state the press is
    /// dropped.
    /// </summary>
    private void CheckQueue(PlayerBehaviour.CharacterDirection direction)
    {
        if (!playerBehaviour.IsIntroDone)
        {
            return;
        }

        AnimatorStateInfo stateInfo = playerBehaviour.CharacterAnimator.GetCurrentAnimatorStateInfo(0);

        if(playerBehaviour.IsHurt ||
            playerBehaviour.IsAttackMissed ||
            playerBehaviour.CharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("jump") ||
            playerBehaviour.CharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("land"))
        {
            directionQueue.Clear();
            directionQueue.Enqueue(direction);
        }
        else if (playerBehaviour.CharacterAnimator.GetBool("IsAttacking") ||
            directionQueue.Count > 0)
        {
            if (!playerBehaviour.CharacterAnimator.GetBool("IsAttacking") &&
                directionQueue.Count > 0)
            {
                directionQueue.Clear();
            }

            directionQueue.Enqueue(direction);
        }
        else if (stateInfo.IsName("idle"))
        {
            PlayerAttackDirection(direction);
        }
    }

    /// <summary>
    /// Does nothing once dead; Front only records the direction, while left and right turn the
    /// character and attack that side's target.
    /// </summary>
    private void PlayerAttackDirection(PlayerBehaviour.CharacterDirection characterDirection)
    {
        if (playerBehaviour.CharacterAnimator.GetBool("Death"))
        {
            return;
        }

        playerBehaviour.characterDirection = characterDirection;

        switch (characterDirection)
        {
            case PlayerBehaviour.CharacterDirection.Front:

                break;

            case PlayerBehaviour.CharacterDirection.Left:

                playerBehaviour.SetPlayerRotation(playerBehaviour.CharacterRotations.left);
                SetPlayerAttackPosition(LeftRangeProperties.EnemyTargetTransform);

                break;

            case PlayerBehaviour.CharacterDirection.Right:

                playerBehaviour.SetPlayerRotation(playerBehaviour.CharacterRotations.right);
                SetPlayerAttackPosition(RightRangeProperties.EnemyTargetTransform);

                break;
        }
    }

    /// <summary>
    /// A target counts only if it exists, is active and is not dead; anything else makes the press
    /// a miss.
    /// </summary>
    private void SetPlayerAttackPosition(Transform target)
    {
        MasterAudio.PlaySoundAndForget("bheem_attackvoice");

        if (target != null &&
            target.gameObject.activeInHierarchy &&
            !target.GetComponent<EnemyBehaviour>().IsDead)
        {
            EnemyBehaviour enemyBehaviour = target.GetComponent<EnemyBehaviour>();

            Vector3 playerAttackPosition = Vector3.zero;

            // The attack point sits one local-scale width short of the target, on the player's
            // side: with the target at x 5 and scale 1 and the player at x 0, the point is x 4.
            if (target.position.x < PlayerTransform.position.x)
            {
                playerAttackPosition = new Vector3(target.position.x + target.localScale.x, PlayerTransform.position.y);
            }

            if (target.position.x > PlayerTransform.position.x)
            {
                playerAttackPosition = new Vector3(target.position.x - target.localScale.x, PlayerTransform.position.y);
            }

            // An enemy with more than one health gets the Hurt trigger; otherwise this blow kills
            // it, so it plays Dead with a 5% chance of slow motion.
            if (enemyBehaviour.Health > 1)
            {
                enemyBehaviour.EnemyAnimator.SetTrigger("Hurt");
            }
            else
            {
                if (slowMotionChance >= Random.value)
                {
                    Manager<TimeManager>.Instance.DoSlowMotion(0.1f, true);
                }

                enemyBehaviour.EnemyAnimator.SetTrigger("Dead");
            }

            playerBehaviour.CharacterAnimator.SetTrigger("Attack");

            Singleton<CombatParticleSpawnManager>.Instance.Spawn(ParticleGroup.Combat, "dashdust",
                PlayerTransform, playerBehaviour.CharacterBehaviour.transform.rotation);

            MasterAudio.PlaySoundAndForget("bheem_dash");

            playerBehaviour.HadAttackMissed = false;

            // Damage is applied only when MoveToAttackPosition finishes, not here.
            Manager<CameraController>.Instance.MoveX(playerAttackPosition.x, 0.5f);
            StartCoroutine(MoveToAttackPosition(PlayerTransform.position, 
                playerAttackPosition, enemyBehaviour, defaultDamagePerHit));
        }
        else
        {
            // Only the first miss in a row has an effect; HadAttackMissed stays set until a
            // successful hit clears it, so later misses do nothing.
            if (!playerBehaviour.HadAttackMissed)
            {
                if (!TutorialManager.IsTutorialDone)
                {
                    // During the tutorial, a miss makes the left target attack half a second
                    // later, if a left target is set again by then.
                    StartCoroutine(DelayEnemyTutorialAttack());
                }

                playerBehaviour.HadAttackMissed = true;

                playerBehaviour.IsAttackMissed = true;

                // A miss drops both targets and resets both ranges to base, so the next frame's
                // scan picks targets afresh.
                LeftRangeProperties.Range = RightRangeProperties.Range = PlayerRange;
                LeftRangeProperties.EnemyTargetTransform = 
                    RightRangeProperties.EnemyTargetTransform = null;

                GameplayScreen.Instance.gameplayPanel.UpdateCombo(Manager<GameManager>.Instance.ComboCounter = 0);

                playerBehaviour.CharacterAnimator.SetTrigger("Miss");

                OnMiss();
            }
        }
    }

    private IEnumerator DelayEnemyTutorialAttack()
    {
        yield return new WaitForSeconds(0.5f);

        if (LeftRangeProperties.EnemyTargetTransform != null)
        {
            LeftRangeProperties.EnemyTargetTransform.GetComponent<EnemyBehaviour>().EnemyAnimator.SetTrigger("Attack");
        }
    }

    /// <summary>
    /// With rangeMultiplier at 0 the combo adds nothing, and the result is the larger of the
    /// target's distance and PlayerRange; a distance of 4.2 with PlayerRange 3.5 gives 4.2, which
    /// keeps the target in reach as the player moves.
    /// </summary>
    private float DynamicRange(Transform farthestEnemyInRange)
    {
        float rangeMultiplier = 0;

        float distance = Vector3.Distance(PlayerTransform.position, farthestEnemyInRange.position);
        float rangePlusCombo = PlayerRange + (Manager<GameManager>.Instance.ComboCounter * rangeMultiplier);

        return Mathf.Max(distance, rangePlusCombo);
    }

    /// <summary>
    /// For each side, picks the nearest enemy whose x lies strictly inside the reach, and tells
    /// every enemy on either side whether it is in reach. Enemies at exactly the player's x count
    /// for neither side. A previous target stays when no enemy qualifies, until it is found dead or
    /// cleared by a miss. With the player at x 0 and Range 3.5, enemies at -2 and -3 are both in
    /// left reach, and -2 becomes the target.
    /// </summary>
    private void CheckEnemyDistance()
    {
        ReadOnlyCollection<EnemyBehaviour> enemies =
            Manager<EnemyManager>.Instance.Enemies;

        float leftMinDist = Mathf.Infinity;
        float rightMinDist = Mathf.Infinity;

        Vector3 playerPosition = PlayerTransform.position;
        LeftRangeProperties.Reach = playerPosition.x - LeftRangeProperties.Range;
        RightRangeProperties.Reach = playerPosition.x + RightRangeProperties.Range;

        for (int i = 0; i < enemies.Count; i++)
        {
            Vector3 enemyPos = enemies[i].EnemyTransform.position;

            if (enemyPos.x < PlayerTransform.position.x)
            {
                float currentDistance = Mathf.Abs(playerPosition.x - enemyPos.x);

                if (enemyPos.x > LeftRangeProperties.Reach && currentDistance < leftMinDist)
                {
                    LeftRangeProperties.EnemyTargetTransform = enemies[i].EnemyTransform;

                    leftMinDist = currentDistance;
                }

                enemies[i].DetectedByPlayerRange(enemyPos.x > LeftRangeProperties.Reach);
            }
            else
            {
                if (enemyPos.x > PlayerTransform.position.x)
                {
                    float currentDistance = Mathf.Abs(playerPosition.x - enemyPos.x);

                    if (enemyPos.x < RightRangeProperties.Reach && currentDistance < rightMinDist)
                    {
                        RightRangeProperties.EnemyTargetTransform = enemies[i].EnemyTransform;

                        rightMinDist = currentDistance;
                    }

                    enemies[i].DetectedByPlayerRange(enemyPos.x < RightRangeProperties.Reach);
                }
            }
        }

        if (LeftRangeProperties.EnemyTargetTransform)
        {
            // The range is widened to the target before the dead check, so a dead target's range
            // falls back to base only on the next frame.
            LeftRangeProperties.Range = DynamicRange(LeftRangeProperties.EnemyTargetTransform);
            LeftRangeProperties.RangeIndicator.GetComponent<CanvasGroup>().alpha = 1;

            if (LeftRangeProperties.EnemyTargetTransform.GetComponent<EnemyBehaviour>().IsDead)
            {
                LeftRangeProperties.EnemyTargetTransform = null;
            }

            leftRangeFists.SetActive(true);
        }
        else
        {
            LeftRangeProperties.RangeIndicator.GetComponent<CanvasGroup>().alpha = 0.25f;
            LeftRangeProperties.Range = PlayerRange;

            leftRangeFists.SetActive(false);
        }

        if (RightRangeProperties.EnemyTargetTransform)
        {
            RightRangeProperties.Range = DynamicRange(RightRangeProperties.EnemyTargetTransform);
            RightRangeProperties.RangeIndicator.GetComponent<CanvasGroup>().alpha = 1;

            if (RightRangeProperties.EnemyTargetTransform.GetComponent<EnemyBehaviour>().IsDead)
            {
                RightRangeProperties.EnemyTargetTransform = null;
            }

            rightRangeFists.SetActive(true);
        }
        else
        {
            RightRangeProperties.RangeIndicator.GetComponent<CanvasGroup>().alpha = 0.25f;
            RightRangeProperties.Range = PlayerRange;

            rightRangeFists.SetActive(false);
        }
    }

    /// <summary>
    /// t grows by frame time over 0.2 seconds and SmoothStep eases the move; the loop runs until t
    /// passes 1, where SmoothStep clamps to the end point. The sky dragon follows the player's x
    /// throughout.
    /// </summary>
    private IEnumerator MoveToAttackPosition(Vector3 startPos, Vector3 endPos, EnemyBehaviour enemyBehaviour, int damage)
    {
        float seconds = 0.2f;
        float t = 0f;

        while (t <= 1.0)
        {
            t += Time.deltaTime / seconds;
            PlayerTransform.position = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep(0f, 1f, t));

            Manager<SkyDragonPowerManager>.Instance.SkyDragonTransform.position = new Vector3(PlayerTransform.position.x, Manager<SkyDragonPowerManager>.Instance.SkyDragonTransform.position.y,
                Manager<SkyDragonPowerManager>.Instance.SkyDragonTransform.position.z);

            yield return null;
        }

        Singleton<CombatParticleSpawnManager>.Instance.Spawn(ParticleGroup.Combat, "attackhit",
            PlayerTransform, Quaternion.Euler(endPos - startPos));

        MasterAudio.PlaySoundAndForget("attack_hit");

        GameplayPanel gameplayPanel = GameplayScreen.Instance.gameplayPanel;
        GameManager gameManager = Manager<GameManager>.Instance;

        // The combo grows by ComboMultiplier for each landed hit, before damage is dealt.
        gameplayPanel.UpdateCombo(gameManager.ComboCounter += gameManager.ComboMultiplier);

        Manager<CameraShakeManager>.Instance.StartShake(playerHitShakeProperties);

        enemyBehaviour.TakeDamage(damage);

        // A kill adds to the run's kills, counts as flawless while hurtCount is zero or less, adds
        // the enemy's score and grants sky dragon power at the enemy's position.
        if (enemyBehaviour.IsDead)
        {
            Singleton<UserDataManager>.Instance.gameResult.kills++;
            if(Singleton<UserDataManager>.Instance.gameResult.hurtCount <= 0)
            {
                Singleton<UserDataManager>.Instance.gameResult.flawlessKills++;
            }
            gameplayPanel.UpdateScore(gameManager.ScoreCounter += enemyBehaviour.ScoreToGive);

            SkyDragonPanel.Instance.UpdateSkyDragonPowerAmount(
                Manager<GameManager>.Instance.SkyDragonPowerGainPerHit, enemyBehaviour.EnemyTransform);
        }
    }

    /// <summary>
    /// Plays the oldest queued press when an attack animation ends; the remaining presses wait for
    /// the next completion.
    /// </summary>
    private void OnAttackCompleted()
    {
        if (directionQueue.Count > 0)
        {
            PlayerAttackDirection(directionQueue.Dequeue());
        }
    }

    private void OnLandCompleted()
    {
        HasLanded = true;

        Manager<CameraController>.Instance.ChangeFov(40, 0.5f);
    }
    
    /// <summary>
    /// Landing recovery drops every buffered press.
    /// </summary>
    private void OnLandRecover()
    {
        HasLanded = false;

        directionQueue.Clear();

        Manager<CameraController>.Instance.EnableWorldUICamera(true);
    }

    private void OnRecoverMissed()
    {
        Manager<CameraController>.Instance.EnableWorldUICamera(true);

        if (directionQueue.Count > 0)
        {
            PlayerAttackDirection(directionQueue.Dequeue());
        }
    }

    private void OnRecoverHurt()
    {
        Manager<CameraController>.Instance.EnableWorldUICamera(true);

        if (directionQueue.Count > 0)
        {
            PlayerAttackDirection(directionQueue.Dequeue());
        }
    }

    /// <summary>
    /// Turns the miss effect toward the punch side: -90 degrees about y for left, 90 for right and
    /// none for front. The queue is then cleared, so buffered presses are lost.
    /// </summary>
    private void OnMiss()
    {
        Quaternion missParticleRotation = Quaternion.identity;

        switch (playerBehaviour.characterDirection)
        {
            case PlayerBehaviour.CharacterDirection.Left:
                missParticleRotation = Quaternion.Euler(Vector3.up * -90);
                break;

            case PlayerBehaviour.CharacterDirection.Right:
                missParticleRotation = Quaternion.Euler(Vector3.up * 90);
                break;
        }

        CombatParticleSpawnManager.Instance.Spawn(ParticleGroup.Combat, "attackmiss",
            PlayerTransform, missParticleRotation);

        MasterAudio.PlaySoundAndForget("attack_miss");

        directionQueue.Clear();
        Manager<CameraController>.Instance.EnableWorldUICamera(false);
    }
}
