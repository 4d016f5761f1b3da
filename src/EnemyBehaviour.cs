/*
 * Drives one pooled enemy that walks along x toward the player. It stops behind other enemies or
 * within reach of the player, attacks on a cooldown, takes damage, and on death is knocked back by
 * physics and disabled after a delay. ManageUpdate first runs CheckPlayerDistance and
 * CheckOtherEnemyDistances, which set IsPlayerInRange and nearestEnemyTransform, and these flags
 * then choose between moving and stopping. EnemyManager registration follows enable, disable and
 * death. Initialize sets type, health and score, while OnObjectReuse undoes what Dead changed.
 * Kills feed the combo, score and coin counters on GameManager and the gameplay screen.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.ObjectModel;
using UI.Abstract;
using UnityEngine;
using UnityEngine.UI;

public class EnemyBehaviour : PoolObject {
    #region Properties

    internal Transform EnemyTransform { get; private set; }
    internal Animator EnemyAnimator { get; private set; }
    internal EnemyDirection EnemyDirection { get; set; }
    internal EnemyType EnemyType { get; set; }

    /// <summary>
    /// Small gives 1, Medium 2 and Large 3, and any other type gives 0. Each read also repaints the
    /// health bar fill in the type's colour.
    /// </summary>
    private int MaxHealth {
        get {
            switch (EnemyType) {
                case EnemyType.Small:
                    healthBar.fillRect.GetComponent<Image>().color = Color.blue;
                    return 1;
                case EnemyType.Medium:
                    healthBar.fillRect.GetComponent<Image>().color = Color.yellow;
                    return 2;
                case EnemyType.Large:
                    healthBar.fillRect.GetComponent<Image>().color = Color.red;
                    return 3;
                default:
                    return 0;
            }
        }
    }

    internal bool IsPlayerInRange { get; set; }

    /// <summary>
    /// Every assignment plays the type's hurt sound. Initialize writes the field directly, so
    /// spawning is silent.
    /// </summary>
    internal int Health {
        get {
            return health;
        }
        private set {
            health = value;

            switch (EnemyType) {
                case EnemyType.Small:
                    MasterAudio.PlaySoundAndForget("skyisland_enemy_small_hurt");
                    break;
                case EnemyType.Medium:
                    MasterAudio.PlaySoundAndForget("skyisland_enemy_medium_hurt");
                    break;
                case EnemyType.Large:
                    MasterAudio.PlaySoundAndForget("skyisland_enemy_large_hurt");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Picks a multiplier from ComboCounter: up to 20 gives 1, above 20 up to 30 gives 2, and above
    /// 30 gives 3. It shows the multiplier on the gameplay panel and multiplies the stored field in
    /// place before returning it.
    /// </summary>
    internal int ScoreToGive {
        get {
            if (GameManager.Instance.ComboCounter <= 20) {
                Screen<GameplayScreen>.Instance.gameplayPanel.UpdateScoreMultiplier(1);
                scoreToGive *= 1;
            }
            else if (GameManager.Instance.ComboCounter > 20 && GameManager.Instance.ComboCounter <= 30) {
                Screen<GameplayScreen>.Instance.gameplayPanel.UpdateScoreMultiplier(2);
                scoreToGive *= 2;
            }
            else if (GameManager.Instance.ComboCounter > 30) {
                Screen<GameplayScreen>.Instance.gameplayPanel.UpdateScoreMultiplier(3);
                scoreToGive *= 3;
            }
            return scoreToGive;
        }
        set {
            scoreToGive = value;
        }
    }

    internal int DefaultDamagePerHit {
        get {
            return defaultDamagePerHit;
        }
    }

    internal bool IsDead { get; set; }
    internal float DropCoinChance { get; set; }
    #endregion

    #region Private Fields

    private GameObject enemyGameObject;
    private Rigidbody enemyRigidbody;
    private PlayerBehaviour playerBehaviour;

    private Canvas healthCanvas;
    private Slider healthBar;

    private Transform healthBarBG;
    private Outline healthBarOutline;

    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Material[] defaultMaterials;

    private Vector3 originalScale;

    private Transform nearestEnemyTransform;

    #endregion

    #region Variable Fields

    /// <summary>
    /// Extra reach beyond the enemy's half-width when testing whether the player is in range.
    /// </summary>
    private float defaultRange = 1f;
    private float enemyRange;
    private int health = 0;
    private int defaultDamagePerHit = 1;
    /// <summary>
    /// Seconds accumulated while an attack is possible; an attack fires once this reaches
    /// attackCooldown.
    /// </summary>
    private float nextAttackTime = 0f;
    private float attackCooldown = 1.5f;
    private int scoreToGive = 0;
    /// <summary>
    /// Delay in seconds between death and Disable.
    /// </summary>
    private float fallingTime = 2.5f;
    /// <summary>
    /// Radius within which an active power or a player landing kills this enemy outright.
    /// </summary>
    private float skyDragonPowerDistance = 6;

    #endregion

    #region Fields

    /// <summary>
    /// Shared by all instances and only incremented, so each Initialize gets a distinct name
    /// suffix.
    /// </summary>
    private static int enemyCount = 0;

    #endregion
    /// <summary>
    /// Expects the skinned mesh at child 0/child 0 and the health bar background as the slider's
    /// first child. defaultMaterials is cached so swapped materials can be restored on reuse.
    /// WorldUICamera is set by CameraController.Initialize, so that must run first for the health
    /// canvas to get a camera.
    /// </summary>
    private void Awake() {
        enemyGameObject = gameObject;
        EnemyTransform = transform;

        originalScale = EnemyTransform.localScale;

        EnemyAnimator = GetComponentInChildren<Animator>();
        enemyRigidbody = GetComponent<Rigidbody>();
        playerBehaviour = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>();
        healthCanvas = GetComponentInChildren<Canvas>();
        healthBar = GetComponentInChildren<Slider>();

        healthBarBG = healthBar.GetComponent<RectTransform>().GetChild(0);
        // Reuses an existing Outline or adds one, so repeated setup never stacks two.
        healthBarOutline = healthBarBG.GetComponent<Outline>() ? healthBarBG.GetComponent<Outline>() : healthBarBG.gameObject.AddComponent<Outline>();

        skinnedMeshRenderer = EnemyTransform.GetChild(0).GetChild(0).GetComponent<SkinnedMeshRenderer>();
        defaultMaterials = skinnedMeshRenderer.materials;

        EnemyDirection = EnemyDirection.GoingRight;
        EnemyType = EnemyType.Small;

        healthCanvas.worldCamera = CameraController.Instance.WorldUICamera;

        IsDead = false;

        healthBarOutline.effectDistance = Vector2.one * 0.05f;
        healthBarOutline.effectColor = new Color32(0, 255, 255, 128);
    }

    private void OnEnable() {
        if (EnemyManager.Instance) {
            EnemyManager.Instance.AddEnemy(this);
        }
    }

    /// <summary>
    /// Reverses Dead: physics back to kinematic, scale and default materials restored, health
    /// canvas shown again.
    /// </summary>
    internal override void OnObjectReuse() {
        enemyRigidbody.isKinematic = true;
        EnemyTransform.localScale = originalScale;
        skinnedMeshRenderer.materials = defaultMaterials;
        IsDead = false;
        healthCanvas.gameObject.SetActive(true);
    }

    /// <summary>
    /// The Contains check is needed because Dead has usually already removed this enemy.
    /// </summary>
    private void OnDisable() {
        if (EnemyManager.Instance && EnemyManager.Instance.Enemies.Contains(this)) {
            EnemyManager.Instance.RemoveEnemy(this);
        }
    }

    /// <summary>
    /// Example: name "Enemy" with the counter at 7 gives "Enemy 7", and the counter moves to 8.
    /// </summary>
    internal void Initialize(string name, EnemyType enemyType, int scoreToGive) {
        enemyGameObject.name = string.Format("{0} {1}", name, enemyCount++);

        EnemyType = enemyType;
        health = MaxHealth;
        healthBar.maxValue = MaxHealth;
        healthBar.value = MaxHealth;
        ScoreToGive = scoreToGive;
    }

    internal float Speed { get; set; }

    /// <summary>
    /// Distance checks run first so this frame's flags drive the decisions below.
    /// </summary>
    internal void ManageUpdate() {
        CheckPlayerDistance();
        CheckOtherEnemyDistances();

        // When the power is active or the player has landed, any enemy within 6 units dies at
        // once.
        if (Manager<SkyDragonPowerManager>.Instance.skyDragonPowerState == SkyDragonPowerState.Active || playerBehaviour.PlayerControl.HasLanded) {
            if (Vector3.Distance(EnemyTransform.position, playerBehaviour.PlayerControl.PlayerTransform.position) <= skyDragonPowerDistance) {
                if (Manager<SkyDragonPowerManager>.Instance.skyDragonPowerType == SkyDragonPowerType.Flame) {
                    skinnedMeshRenderer.materials = Manager<EnemyManager>.Instance.BurntMaterials;
                }
                EnemyAnimator.SetTrigger("Dead");
                // MaxHealth + 1 always brings health to zero or below; a Large enemy with 3 health
                // takes 4 and ends at -1.
                TakeDamage(MaxHealth + 1);
                // The combo rises before ScoreToGive is read, so this kill is scored at the new
                // multiplier tier.
                GameManager.Instance.ComboCounter += GameManager.Instance.ComboMultiplier;
                Screen<GameplayScreen>.Instance.gameplayPanel.UpdateCombo(GameManager.Instance.ComboCounter);
                GameManager.Instance.ScoreCounter += ScoreToGive;
                Screen<GameplayScreen>.Instance.gameplayPanel.UpdateScore(GameManager.Instance.ScoreCounter);
                // Skips the movement and attack logic for the rest of this frame.
                return;
            }
        }
        if (Manager<TutorialManager>.Instance.IsStopEnemy) {
            Stop();
        }
        else {
            if (IsPlayerInRange) {
                Stop();
                // No attack is counted while the hurt transition or hurt state plays; the cooldown
                // restarts instead.
                if (!EnemyAnimator.GetAnimatorTransitionInfo(0).IsUserName("isHurt") && !EnemyAnimator.GetCurrentAnimatorStateInfo(0).IsName("hurt")) {
                    if (CanEnemyAttack()) {
                        // The cooldown counts in frames of deltaTime from 0, so after each reset
                        // the next attack comes 1.5 seconds later at the earliest.
                        if (nextAttackTime >= attackCooldown && playerBehaviour.PlayerHealth > 0) {
                            nextAttackTime = 0f;
                            switch (EnemyType) {
                                case EnemyType.Small:
                                    MasterAudio.PlaySoundAndForget("skyisland_enemy_small_attack");
                                    break;
                                case EnemyType.Medium:
                                    MasterAudio.PlaySoundAndForget("skyisland_enemy_medium_attack");
                                    break;
                                case EnemyType.Large:
                                    MasterAudio.PlaySoundAndForget("skyisland_enemy_large_attack");
                                    break;
                                default:
                                    break;
                            }
                            // The trigger starts only the animation; damage is applied in
                            // AttackPlayer, reached through EnemyCharacterScript on a child
                            // object.
                            EnemyAnimator.SetTrigger("Attack");
                        }
                        else {
                            nextAttackTime += Time.deltaTime;
                        }
                    }
                    else {
                        nextAttackTime = 0f;
                    }
                }
                else {
                    nextAttackTime = 0f;
                }
            }

            // Move turns the enemy toward the player every frame, so the canvas's world rotation
            // is zeroed to keep the bar upright.
            healthCanvas.GetComponent<RectTransform>().eulerAngles = Vector3.zero;

            // Walks only with no enemy ahead, the player out of reach and not hurt. Beyond 10
            // units it moves at triple speed, so Speed 2 becomes 6 units per second.
            if (!nearestEnemyTransform && !IsPlayerInRange && !playerBehaviour.IsHurt) {
                if (Vector3.Distance(playerBehaviour.transform.position, EnemyTransform.position) > 10f) {
                    Move(Speed * 3);
                }
                else {
                    Move(Speed);
                }
            }
            else {
                // Both paths stop, but a hurt player also clears cooldown progress.
                if (playerBehaviour.IsHurt) {
                    nextAttackTime = 0;
                    Stop();
                }
                else {
                    Stop();
                }
            }
        }
    }

    private bool CanEnemyAttack() {
        if (playerBehaviour.IsHurt || playerBehaviour.IsJumpedOut || Manager<LevelManager>.Instance.EnemyDoesntAttack) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The subtraction goes through Health for the hurt sound, and the check reads the field it
    /// wrote. The slider drops only if the enemy survives, because on death the canvas is hidden.
    /// </summary>
    internal void TakeDamage(int damageTaken) {
        Singleton<CombatParticleSpawnManager>.Instance.Spawn(ParticleGroup.Combat, "enemyhurt", EnemyTransform, EnemyTransform.rotation);
        Health -= damageTaken;

        if (health <= 0) {
            Dead();
        }
        else {
            nextAttackTime = Time.time - attackCooldown;
            healthBar.value -= damageTaken;
        }
    }

    /// <summary>
    /// IsDead is set first so Move becomes a no-op, and the enemy leaves the manager list so others
    /// stop queueing behind it.
    /// </summary>
    private void Dead() {
        IsDead = true;
        healthCanvas.gameObject.SetActive(false);
        EnemyManager.Instance.RemoveEnemy(this);
        float randomChance = Random.value;

        // Random.value lies in [0, 1], so a chance of 0.25 drops a coin about one kill in four; no
        // coin drops before the tutorial is done.
        if (Manager<LevelManager>.Instance.EnemyCoinChance >= randomChance && TutorialManager.IsTutorialDone) {
            Manager<GameManager>.Instance.Coins.amount++;
            Screen<GameplayScreen>.Instance.gameplayPanel.SpawnCoinOrb(EnemyTransform, Screen<GameplayScreen>.Instance.gameplayPanel.coinIcon.transform);
            Screen<GameplayScreen>.Instance.gameplayPanel.UpdateCoin(Manager<GameManager>.Instance.Coins.amount);
        }

        // Turning kinematic off hands the body to physics. The impulse below pushes it back
        // against its travel direction and up by 10, with random sideways z.
        enemyRigidbody.isKinematic = false;

        switch (EnemyDirection) {
            case EnemyDirection.GoingRight:
                enemyRigidbody.AddForce(new Vector3(-Random.Range(2.5f, 5f), 10, Random.Range(-5f, 5f)), ForceMode.Impulse);
                break;
            case EnemyDirection.GoingLeft:
                enemyRigidbody.AddForce(new Vector3(Random.Range(2.5f, 5f), 10, Random.Range(-5f, 5f)), ForceMode.Impulse);
                break;
            default:
                break;
        }

        StartCoroutine(WaitForEnemyFall());
    }

    private IEnumerator WaitForEnemyFall() {
        yield return new WaitForSeconds(fallingTime);

        Disable();
    }

    /// <summary>
    /// Only x changes. Speed 0 still sets Run to 0 and faces the player, which is how Stop updates
    /// the animator.
    /// </summary>
    internal void Move(float speed) {
        if (IsDead) {
            return;
        }

        Vector3 newPosition = EnemyTransform.position;
        switch (EnemyDirection) {
            case EnemyDirection.GoingRight:
                newPosition.x += speed * Time.deltaTime;
                break;
            case EnemyDirection.GoingLeft:
                newPosition.x -= speed * Time.deltaTime;
                break;
            default:
                break;
        }

        EnemyAnimator.SetFloat("Run", speed);
        EnemyTransform.position = newPosition;
        // The target keeps the enemy's own height, so it turns only around the vertical axis.
        EnemyTransform.LookAt(new Vector3(playerBehaviour.PlayerControl.PlayerTransform.position.x, EnemyTransform.position.y, playerBehaviour.PlayerControl.PlayerTransform.position.z));
    }

    private void Stop() {
        Move(0);
    }

    /// <summary>
    /// Compares the enemy's front edge plus defaultRange with the player's near edge. For a
    /// right-moving enemy at x 0 with scale 1 the reach is 1.5; a player at x 2 with scale 1 has
    /// its near edge at 1.5, so it is in range.
    /// </summary>
    private void CheckPlayerDistance() {
        Vector3 playerPosition = playerBehaviour.PlayerControl.PlayerTransform.position;
        Vector3 playerScale = playerBehaviour.PlayerControl.PlayerTransform.localScale;

        switch (EnemyDirection) {
            case EnemyDirection.GoingRight:
                enemyRange = EnemyTransform.position.x + (EnemyTransform.localScale.x * 0.5f) + defaultRange;
                IsPlayerInRange = enemyRange >= (playerPosition.x - (playerScale.x * 0.5f));
                if (IsPlayerInRange) {
                    // While the tutorial runs, the first right-moving enemy to reach the player
                    // opens the enemy-reaches step if it is not already showing.
                    if (!TutorialManager.IsTutorialDone) {
                        if (Screen<TutorialScreen>.Instance.CurrentTutorialIndex == TutorialManager.EnemyReachesStep && !Screen<TutorialScreen>.Instance.tutorialHolders[Screen<TutorialScreen>.Instance.CurrentTutorialIndex].activeInHierarchy) {
                            Screen<TutorialScreen>.Instance.ShowTutorial(Screen<TutorialScreen>.Instance.CurrentTutorialIndex);
                            Screen<GameplayScreen>.Instance.gameplayPanel.SpawnRightAttackButtonTutorialParticle();
                        }
                    }
                }
                break;
            case EnemyDirection.GoingLeft:
                enemyRange = EnemyTransform.position.x - (EnemyTransform.localScale.x * 0.5f) - defaultRange;
                IsPlayerInRange = enemyRange <= (playerPosition.x + (playerScale.x * 0.5f));
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Scans only enemies listed before this one in EnemyManager, stopping at itself, so each enemy
    /// yields only to those ahead of it in the list.
    /// </summary>
    private void CheckOtherEnemyDistances() {
        ReadOnlyCollection<EnemyBehaviour> enemies = EnemyManager.Instance.Enemies;
        float nearestRightDistance = Mathf.Infinity;
        float nearestLeftDistance = Mathf.Infinity;

        for (int i = 0; i < enemies.Count; i++) {
            // Drops a reference to an enemy that has since left the manager list, for example
            // after dying.
            if (nearestEnemyTransform && !enemies.Contains(nearestEnemyTransform.GetComponent<EnemyBehaviour>())) {
                nearestEnemyTransform = null;
            }

            if (enemies[i] == this) {
                break;
            }

            Vector3 enemiesTransformPosition = enemies[i].EnemyTransform.position;

            switch (EnemyDirection) {
                #region Right
                case EnemyDirection.GoingRight:
                    // Random.Range(1, 3) with ints returns 1 or 2, so the lookahead is half the
                    // width plus 2 or 3 units, varying per check.
                    enemyRange = EnemyTransform.position.x + (EnemyTransform.localScale.x * 0.5f) + (defaultRange + UnityEngine.Random.Range(1, 3));

                    if (enemiesTransformPosition.x < enemyRange) {
                        float distance = Mathf.Abs(EnemyTransform.position.x - enemiesTransformPosition.x);
                        // The nearest distance starts at infinity, so the first listed enemy
                        // inside the reach is taken and the scan ends.
                        if (distance < nearestRightDistance) {
                            nearestEnemyTransform = enemies[i].EnemyTransform;
                            nearestRightDistance = distance;
                            break;
                        }
                    }
                    // Releases the enemy ahead once it has moved beyond the reach, letting this
                    // one walk again.
                    if (nearestEnemyTransform) {
                        if (nearestEnemyTransform.position.x > enemyRange) {
                            nearestEnemyTransform = null;
                        }
                    }
                    break;
                #endregion
                #region Left
                case EnemyDirection.GoingLeft:
                    enemyRange = EnemyTransform.position.x - (EnemyTransform.localScale.x * 0.5f) - (defaultRange + UnityEngine.Random.Range(1, 3));

                    if (enemiesTransformPosition.x > enemyRange) {
                        float distance = Mathf.Abs(EnemyTransform.position.x - enemiesTransformPosition.x);
                        if (distance < nearestLeftDistance) {
                            nearestEnemyTransform = enemies[i].EnemyTransform;
                            nearestLeftDistance = distance;
                            break;
                        }
                    }
                    if (nearestEnemyTransform) {
                        if (nearestEnemyTransform.position.x < enemyRange) {
                            nearestEnemyTransform = null;
                        }
                    }
                    break;
                    #endregion
            }
        }
    }

    /// <summary>
    /// Besides damaging the player, counts the hit in gameResult.hurtCount. During the
    /// enemy-reaches tutorial step it advances the tutorial and shows its next button.
    /// </summary>
    internal void AttackPlayer(int damage) {
        Singleton<CombatParticleSpawnManager>.Instance.Spawn(ParticleGroup.Combat, "bheemhurt", playerBehaviour.PlayerControl.PlayerTransform, EnemyTransform.rotation);
        MasterAudio.PlaySoundAndForget("bheem_hurt");
        playerBehaviour.TakeDamage(damage);
        Singleton<UserDataManager>.Instance.gameResult.hurtCount++;

        if (!TutorialManager.IsTutorialDone) {
            if (Screen<TutorialScreen>.Instance.CurrentTutorialIndex == TutorialManager.EnemyReachesStep) {
                Screen<TutorialScreen>.Instance.NextTutorial();
                Screen<TutorialScreen>.Instance.nextTutorialButton.SetActive(true);
            }
        }
    }
    /// <summary>
    /// The bar and its outline are visible only while the player's range detects this enemy.
    /// </summary>
    internal void DetectedByPlayerRange(bool isDetected) {
        healthBarOutline.enabled = isDetected;
        healthBar.gameObject.SetActive(isDetected);
    }
}
