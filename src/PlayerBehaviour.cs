/*
 * Keeps the player's health, hurt and stun state and runs the death, revive and jump-out flows on
 * the character Animator. PlayerController calls Initialize, which finds the character child and
 * its Animator, and then reads StunTime, IsHurt, AttackCooldown and the miss flags every frame.
 * TakeDamage lowers PlayerHealth, whose setter clamps the value and starts PlayerDeath at zero.
 * Death either ends the game or, while revives remain, shows a revive option two seconds later
 * whose callback restores one health point.
 */
using System.Collections;
using UI.Abstract;
using UnityEngine;

public class PlayerBehaviour : MonoBehaviour
{
    [SerializeField]
    private CameraShakeManager.ShakeProperties enemyHitShakeProperties;

    private Transform characterTransform;

    /// <summary>
    /// Last attack direction, written by PlayerController and read by its miss effect to orient the
    /// particle.
    /// </summary>
    internal CharacterDirection characterDirection;

    private int health;

    internal PlayerController PlayerControl { get; private set; }

    internal CharacterBehaviour CharacterBehaviour { get; set; }

    internal Animator CharacterAnimator { get; set; }

    internal CharacterRotation CharacterRotations { get; private set; }

    internal int PlayerHealth
    {
        get
        {
            return health;
        }
        // Every write has side effects: with the MoreHealth booster active and health at least two
        // below the maximum, each chosen MoreHealth booster gets TransparentBoosterImage (with a
        // maximum of 5, values of 3 or less). A value of zero or less is stored as 0 and starts
        // PlayerDeath; a value above the maximum is cut down to it.
        set
        {
            health = value;

            if (Manager<GameManager>.Instance.HasMoreHealth && health <= (Manager<GameManager>.Instance.PlayerMaxHealth - 2))
            {
                for (int i = 0; i < Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Count; i++)
                {
                    if (Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i].friendType == FriendBoosterType.MoreHealth)
                    {
                        Manager<FriendBoosterManager>.Instance.TransparentBoosterImage(Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i], i);
                    }
                }
            }

            if (health <= 0)
            {
                health = 0;

                PlayerDeath();
            }

            if (health > Manager<GameManager>.Instance.PlayerMaxHealth)
            {
                health = Manager<GameManager>.Instance.PlayerMaxHealth;
            }
        }
    }

    internal float AttackCooldown { get; set; }

    internal float StunTime { get; set; }

    internal bool IsHurt { get; set; }

    internal bool IsJumpedOut { get; set; }

    internal bool IsIntroDone { get; set; }

    internal bool IsAttackMissed { get; set; }

    internal bool HadAttackMissed { get; set; }

    /// <summary>
    /// Revives spent this run, compared with GameConfig.reviveCount in PlayerDeath.
    /// </summary>
    private int ReviveUsed { get; set; }

    private void Awake()
    {
        PlayerControl = GetComponent<PlayerController>();

        CharacterRotations = new CharacterRotation(new Vector3(0, 150, 0),
            new Vector3(0, 240, 0),
            new Vector3(0, 60, 0));
    }

    /// <summary>
    /// CharacterBehaviour and CharacterAnimator are only assigned here, so this must run before
    /// anything uses them; PlayerController.Update waits for the introDone transition that follows
    /// the DoIntro trigger.
    /// </summary>
    internal void Initialize()
    {
        PlayerHealth = Manager<GameManager>.Instance.PlayerMaxHealth;

        GameplayScreen.Instance.gameplayPanel.InitializeHealth(PlayerHealth);

        // The first child of the player transform is the character model that rotation and
        // animation act on.
        characterTransform = PlayerControl.PlayerTransform.GetChild(0);
        CharacterBehaviour = characterTransform.GetComponent<CharacterBehaviour>();

        characterDirection = CharacterDirection.Front;
        SetPlayerRotation(CharacterRotations.right);

        IsIntroDone = false;
        CharacterAnimator = CharacterBehaviour.CharacterAnimator;
        CharacterAnimator.SetTrigger("DoIntro");
    }

    internal void SetPlayerRotation(Vector3 targetEulerAngle)
    {
        characterTransform.eulerAngles = targetEulerAngle;
    }

    internal void TakeDamage(int damageTaken)
    {
        // Checks run in order: a jump state ignores the hit, an active shield absorbs it and is
        // used up, and a dead character ignores it; only then is damage applied.
        if(CharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("jump"))
        {
            return;
        }

        if (Manager<GameManager>.Instance.HasShield)
        {
            for (int i = 0; i < Manager<FriendBoosterManager>.Instance.chosenFriendBoosters.Count; i++)
            {
                if (Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i].friendType == FriendBoosterType.Shield)
                {
                    Manager<FriendBoosterManager>.Instance.TransparentBoosterImage(Manager<FriendBoosterManager>.Instance.chosenFriendBoosters[i], i);
                }
            }

            Manager<GameManager>.Instance.HasShield = false;

            PlayerControl.shieldParticle.SetActive(Manager<GameManager>.Instance.HasShield);

            return;
        }

        if (CharacterAnimator.GetBool("Death"))
        {
            return;
        }

        // A hit that lands resets the combo to 0, starts a 0.75 second stun for
        // PlayerController.Update to count down, and resets both attack ranges to the base
        // PlayerRange.
        PlayerHealth -= damageTaken;
        GameplayScreen.Instance.gameplayPanel.ReduceHealth(PlayerHealth);
        GameplayScreen.Instance.gameplayPanel.UpdateCombo(Manager<GameManager>.Instance.ComboCounter = 0);

        CharacterAnimator.SetTrigger("Hit");
        StunTime = 0.75f;
        IsHurt = true;

        Manager<CameraShakeManager>.Instance.StartShake(enemyHitShakeProperties);

        PlayerControl.LeftRangeProperties.Range = PlayerControl.RightRangeProperties.Range =
            PlayerControl.PlayerRange;

        Manager<CameraController>.Instance.EnableWorldUICamera(false);
    }

    private void PlayerDeath()
    {
        CharacterAnimator.SetBool("Death", true);

        SkyDragonPanel.Instance.skyDragonButton.interactable = false;

        Manager<TimeManager>.Instance.DoSlowMotion(0.01f, true);

        // For example, with reviveCount 1 the first death offers a revive and the second calls
        // GameOver.
        if (ReviveUsed < Manager<GameManager>.Instance.GameConfig.reviveCount)
        {
            StartCoroutine(Dying());
        }
        else
        {
            GameplayScreen.Instance.GameOver(2);
        }
    }

    private IEnumerator Dying()
    {
        yield return new WaitForSeconds(2);

        GameplayScreen.Instance.ShowReviveOption(Revive);
    }

    /// <summary>
    /// Callback passed to the revive option; it counts the revive, restores one health point and
    /// lets play resume.
    /// </summary>
    private void Revive()
    {
        GameplayScreen.Instance.isIgnoreAutoPause = false;
        Manager<TimeManager>.Instance.isIgnoreInvokeSlow = false;

        ReviveUsed++;
        // HasLanded stays true for one second through Reviving, then Revived clears it.
        PlayerControl.HasLanded = true;
        // Rebind reinitializes the Animator, returning parameters such as Death to their defaults,
        // so Update and TakeDamage stop treating the player as dead.
        CharacterAnimator.Rebind();
        SkyDragonPanel.Instance.skyDragonButton.interactable = true;
        GameplayScreen.Instance.gameplayPanel.AddHealth(0);
        PlayerHealth = 1;
        // The stun ends at once: PlayerController.Update then clears IsHurt and plays or drops a
        // punch pressed while dead.
        StunTime = 0;

        Manager<CameraController>.Instance.EnableWorldUICamera(true);
        StartCoroutine(Reviving());
    }

    private IEnumerator Reviving()
    {
        yield return new WaitForSeconds(1);

        Revived();
    }

    private void Revived()
    {
        PlayerControl.HasLanded = false;
    }

    internal void PlayerJumpOut()
    {
        IsJumpedOut = true;
        CharacterAnimator.SetTrigger("JumpOut");

        Manager<CameraController>.Instance.EnableWorldUICamera(false);
        Manager<CameraController>.Instance.ChangeOffsetY(-0.6f, 50);
        Manager<CameraController>.Instance.ChangeFov(50, 2);
    }

    internal void PlayerGoBack()
    {
        // In the sky dragon tutorial step, the tutorial advances 1.5 seconds after landing starts.
        if (TutorialScreen.Instance.CurrentTutorialIndex == TutorialManager.SkyDragonStep)
        {
            StartCoroutine(WaitForPlayerToLand());
        }

        IsJumpedOut = false;
        CharacterAnimator.SetTrigger("Land");

        Manager<CameraController>.Instance.ChangeOffsetY(-0.3f, 40);
        Manager<CameraController>.Instance.ChangeFov(20, 2);
    }

    private IEnumerator WaitForPlayerToLand()
    {
        yield return new WaitForSeconds(1.5f);

        TutorialScreen.Instance.NextTutorial();
        TutorialScreen.Instance.nextTutorialButton.SetActive(true);
    }

    /// <summary>
    /// Euler angles for each facing; Awake fills front 150, left 240 and right 60 degrees about the
    /// y axis.
    /// </summary>
    internal struct CharacterRotation
    {
        internal Vector3 front;
        internal Vector3 left;
        internal Vector3 right;

        public CharacterRotation(Vector3 front, Vector3 left, Vector3 right)
        {
            this.front = front;
            this.left = left;
            this.right = right;
        }
    }

    internal enum CharacterDirection
    {
        Front,
        Left,
        Right
    }
}
