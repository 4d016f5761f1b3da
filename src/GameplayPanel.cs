/*
 * Drives the in-game HUD. It turns left and right punch presses into player punches, and it shows
 * hearts, score, coins, combo and the score multiplier. It also spawns pooled screen-space
 * particles for button hits and for orbs that fly from the player to HUD icons. While the tutorial
 * is not done, punch input is filtered by the current tutorial step; an accepted press hides the
 * hint, pools the hint particle and advances the tutorial half a second later. Score, coin and
 * combo values are written into the shared game result, so ResetData clears both that result and
 * the labels. Hearts are built by InitializeHealth and then indexed by the health values that
 * AddHealth and ReduceHealth receive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

/*
 * Controls the gameplay panel
 */
public class GameplayPanel : MonoBehaviour
{
	/// <summary>
	/// Reads and writes the game result held on the user data manager singleton, so nothing is
	/// cached here and every change is seen by any other code using that result.
	/// </summary>
	private GameResultData GameResult {
		get { return Singleton<UserDataManager>.Instance.gameResult; }
		set { Singleton<UserDataManager>.Instance.gameResult = value; }
	}
	[SerializeField]
	private GameObject heartHolder;
	[SerializeField]
	private GameObject heart;
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Text coinText;
	[SerializeField]
	private Text comboText;
	[SerializeField]
	private Button leftPunchButton;
	[SerializeField]
	private Button rightPunchButton;
	[SerializeField]
	private GameObject comboContainer;
	[SerializeField]
	private GameObject scoreMultiplierContainer;
	[SerializeField]
	internal GameObject boosterContainer;
	[SerializeField]
	internal GameObject coinIcon;
	[SerializeField]
	private GameObject heroFaceIcon;
	[SerializeField]
	private Animator comboAnimator;
	[SerializeField]
	private Animator scoreMultiplierAnimator;
	[SerializeField]
	private Animator scoreAnimator;
	[SerializeField]
	private Animator coinAnimator;
	[SerializeField]
    private SkyDragonPanel skyDragonPanel;
	/// <summary>
	/// Filled by InitializeHealth in creation order; entry i is the Heart component under the i-th
	/// spawned heart object, and health values passed to AddHealth and ReduceHealth are used
	/// directly as indices into it.
	/// </summary>
	private List<Heart> hearts = new List<Heart>();
	[SerializeField]
	private ButtonHitParticleConfig attackButtonHitParticleConfig;
	[SerializeField]
	private ButtonHitParticleConfig attackButtonTutorialParticleConfig;
	[SerializeField]
	private OrbParticleConfig coinOrbParticleConfig;
	[SerializeField]
	private OrbParticleConfig healthRegenOrbParticleConfig;

	/// <summary>
	/// The single pooled tutorial hint particle kept alive over a punch button; a newer hint pools
	/// the previous one, and an accepted tutorial punch pools it too.
	/// </summary>
	GameObject tutorialButtonParticle;

	Coroutine painCoroutine;
	PlayerBehaviour playerBehaviour;
    /// <summary>
    /// True while the multiplier badge has played its in animation; it keeps the in trigger from
    /// repeating on every update and lets a combo break play the out animation once.
    /// </summary>
    bool isScoreMultiplierUpdated;

	void Awake ()
	{
		// Needs an object tagged Player with a PlayerBehaviour in the scene at Awake; all punches
		// and health effects go through this reference.
		playerBehaviour = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehaviour>();
	    
    }

	void Start()
	{
		GetComponent<Animator>().SetTrigger("TransitionIn");
	}

	public void ResetData()
	{
		// The score label is emptied rather than set to 0, and both badges stay hidden until
		// UpdateCombo or UpdateScoreMultiplier shows them again.
		GameResult.Reset();
		coinText.text = "0";
		scoreText.text = string.Empty;
		comboContainer.gameObject.SetActive(false);
		scoreMultiplierContainer.gameObject.SetActive(false);
	}

	public void LeftButtonClick(UnityEngine.EventSystems.BaseEventData data)
	{
		LeftPunch();
	}

	public void RightButtonClick(UnityEngine.EventSystems.BaseEventData data)
	{
		RightPunch();
	}

	void MouseInput(UnityEngine.EventSystems.BaseEventData data)
    {
		var pointerEventData = data as UnityEngine.EventSystems.PointerEventData;
		if (pointerEventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
		{
			LeftPunch();
		}
		else if (pointerEventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
		{
			RightPunch();
		}
        else if (pointerEventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Middle)
        {
            skyDragonPanel.ActivateSkyDragonPower();
        }
    }

    void LeftPunch()
    {
        // During the tutorial a left press is ignored on the sky dragon step, and it is accepted
        // only on the last left punch step or on the left punch step while the tutorial manager
        // reports the enemy stopped. An accepted press shows the next button, hides the hint,
        // pools the hint particle and schedules NextTutorial; the punch itself still runs.
        if (!TutorialManager.IsTutorialDone)
        {
            if (TutorialScreen.Instance.CurrentTutorialIndex == TutorialManager.SkyDragonStep)
            {
                return;
            }
            else if (!(TutorialScreen.Instance.CurrentTutorialIndex == TutorialManager.LeftPunchStep && TutorialManager.Instance.IsStopEnemy)
                && TutorialScreen.Instance.CurrentTutorialIndex != TutorialManager.LastLeftPunchStep)
            {
                return;
            }
            TutorialScreen.Instance.nextTutorialButton.SetActive(true);
            TutorialScreen.Instance.HideCurrentTutorial(TutorialScreen.Instance.CurrentTutorialIndex);
            PoolManager.Instance.ReturnObject(tutorialButtonParticle);

            StartCoroutine(WaitForSuccessfulAttack());
        }
        playerBehaviour.PlayerControl.LeftPunch();
		SpawnLeftAttackButtonHitParticle();
    }

    void RightPunch()
    {
        if (!TutorialManager.IsTutorialDone)
        {
            // Right presses are ignored on the sky dragon and left punch steps. On the
            // enemy-reaches step, the hint is pooled once the enemy in the left range has a Run
            // value of 0 or less. The tutorial advances only on the right punch step or while the
            // enemy is stopped; on other steps the punch happens without advancing.
            if (TutorialScreen.Instance.CurrentTutorialIndex == TutorialManager.SkyDragonStep || TutorialScreen.Instance.CurrentTutorialIndex == TutorialManager.LeftPunchStep)
            {
                return;
            }
            else if(TutorialScreen.Instance.CurrentTutorialIndex == TutorialManager.EnemyReachesStep && playerBehaviour.PlayerControl.LeftRangeProperties.EnemyTargetTransform &&
                        playerBehaviour.PlayerControl.LeftRangeProperties.EnemyTargetTransform.GetComponent<EnemyBehaviour>().EnemyAnimator.GetFloat("Run") <= 0)
            {
                PoolManager.Instance.ReturnObject(tutorialButtonParticle);
            }
            if(TutorialScreen.Instance.CurrentTutorialIndex == TutorialManager.RightPunchStep || TutorialManager.Instance.IsStopEnemy)
            {
                TutorialScreen.Instance.nextTutorialButton.SetActive(true);
                TutorialScreen.Instance.HideCurrentTutorial(TutorialScreen.Instance.CurrentTutorialIndex);
                PoolManager.Instance.ReturnObject(tutorialButtonParticle);

                StartCoroutine(WaitForSuccessfulAttack());
            }
        }
        playerBehaviour.PlayerControl.RightPunch();
		SpawnRightAttackButtonHitParticle();
    }

    IEnumerator WaitForSuccessfulAttack()
    {
        // Scaled time, so slow motion stretches this wait before NextTutorial runs.
        yield return new WaitForSeconds(0.5f);
        TutorialScreen.Instance.NextTutorial();
    }

	void SpawnLeftAttackButtonHitParticle()
	{
		SpawnAttackButtonHitParticle(leftPunchButton.transform.GetChild(0), attackButtonHitParticleConfig.prefab);
	}

	void SpawnRightAttackButtonHitParticle()
	{
		SpawnAttackButtonHitParticle(rightPunchButton.transform.GetChild(0), attackButtonHitParticleConfig.prefab);
	}

	public void SpawnLeftAttackButtonTutorialParticle()
    {
		SpawnAttackButtonHitParticle(leftPunchButton.transform.GetChild(0), attackButtonTutorialParticleConfig.prefab);
    }

    public void SpawnRightAttackButtonTutorialParticle()
    {
		SpawnAttackButtonHitParticle(rightPunchButton.transform.GetChild(0), attackButtonTutorialParticleConfig.prefab);
    }

	void SpawnAttackButtonHitParticle(Transform sourceTransform, GameObject prefab)
    {
		// An unset prefab in a config skips the effect entirely.
		if (prefab == null)
		{
			return;
		}
        StartCoroutine(SpawningAttackButtonHitParticle(sourceTransform, prefab));
    }

	/// <summary>
	/// Hit particles return to the pool after they finish. During the tutorial the tutorial prefab
	/// is kept instead, as the single hint.
	/// </summary>
	IEnumerator SpawningAttackButtonHitParticle(Transform sourceTransform, GameObject prefab)
	{
		// The button's first child is projected through the UI camera so the particle placed by
		// ScreenSpaceManager sits over the button.
		var toScreenSpace = Manager<CameraController>.Instance.UICamera.WorldToScreenPoint(sourceTransform.position);
		var go = PoolManager.Instance.ReuseObject(prefab);
		var duration = CombatParticleSpawnManager.PlayParticles(go);

		Singleton<ScreenSpaceManager>.Instance.MoveTo(go.transform, toScreenSpace);
		var ps = go.GetComponentInChildren<ParticleSystem>();
		// A normal hit particle with a ParticleSystem goes back to the pool after the duration
		// PlayParticles returns. During the tutorial, the tutorial prefab is kept as the hint
		// instead, and any earlier hint is pooled first.
		if( ps != null && (TutorialManager.IsTutorialDone || prefab != attackButtonTutorialParticleConfig.prefab))
		{
			yield return new WaitForSeconds(duration);
			PoolManager.Instance.ReturnObject(go);
		}
		else if(prefab == attackButtonTutorialParticleConfig.prefab && !TutorialManager.IsTutorialDone)
        {
			if (tutorialButtonParticle != null)
			{
				PoolManager.Instance.ReturnObject(tutorialButtonParticle);
			}
			tutorialButtonParticle = go;
			tutorialButtonParticle.SetActive(true);
		}
		yield return null;
	}

	private void ClearHealthHolder()
	{
		// Only deactivates the heart objects already under the holder; they remain its children.
		for(int i = 0; i < heartHolder.transform.childCount; i++)
		{
			heartHolder.transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	public void InitializeHealth(float value)
	{
		ClearHealthHolder();
        // value is a float, so a fraction rounds up: for 2.5 the loop runs for i = 0, 1 and 2 and
        // builds three hearts.
        for (int i = 0; i < value; i++)
        {
            var heartContainer = Instantiate(heart, heartHolder.transform);
			hearts.Add(heartContainer.transform.GetChild(0).GetComponent<Heart>());
            heartContainer.SetActive(true);
            hearts[i].animator.SetTrigger("TransitionIn");
        }
	}

	public void AddHealth(int value)
	{
		// value is the new health and also the index of the heart the regen orb flies to. With 3
		// hearts, AddHealth(2) targets the third heart, while AddHealth(3) plays no particle, orb,
		// slow motion or sound.
		if( value < hearts.Count )
		{
			Singleton<CombatParticleSpawnManager>.Instance.Spawn(ParticleGroup.Combat, "healthregen", playerBehaviour.PlayerControl.PlayerTransform, Quaternion.identity);
			SpawnHealthRegenOrb(playerBehaviour.PlayerControl.PlayerTransform, hearts[value].transform);
			CheckHealthForHearts(value);
			Manager<TimeManager>.Instance.DoSlowMotion(0.05f);
			MasterAudio.PlaySoundAndForget("health_regen");
		}
	}

	public void ReduceHealth(int value)
	{
		// value must be below the heart count; that heart plays its out animation, then every
		// heart rechecks against value as the new health.
		hearts[value].animator.SetTrigger("TransitionOut");
		CheckHealthForHearts(value);
	}

	void CheckHealthForHearts(float health)
	{
        // Each heart decides its own look from the health passed in.
        for (int i = 0; i < hearts.Count; i++)
		{
			hearts[i].CheckHealth(health);
        }
	}

	public void UpdateHealth(float normalizedValue)
	{
	}

	public void UpdateScore(int amount)
	{
		scoreAnimator.SetTrigger("EarnScore");
		// amount is the total score, not an increment, and it overwrites both the shared result
		// and the label.
		GameResult.score.amount = amount;
		scoreText.text = amount.ToString();
	}

	public void SpawnCoinOrb(Transform fromTransform, Transform toTransform)
	{
		StartCoroutine(DelaySpawnCoinOrb(fromTransform, toTransform, coinOrbParticleConfig));
	}

	public void SpawnHealthRegenOrb(Transform fromTransform, Transform toTransform)
	{
		StartCoroutine(DelaySpawnCoinOrb(fromTransform, toTransform, healthRegenOrbParticleConfig));
	}

	/// <summary>
	/// Serves both coin and health regen orbs, depending on the config passed in. After the config
	/// delay it projects the source through the main camera, at a point one unit up and one unit
	/// behind it, and projects the target through the UI camera. The orb therefore flies from the
	/// 3D world onto the HUD, and it is pooled after the config duration.
	/// </summary>
	IEnumerator DelaySpawnCoinOrb(Transform fromTransform, Transform toTransform, OrbParticleConfig orbParticleConfig)
	{
		var delay = orbParticleConfig.delay;
		yield return new WaitForSeconds(delay);

		var fromScreenSpace = Manager<CameraController>.Instance.MainCamera.WorldToScreenPoint(fromTransform.position + Vector3.up - fromTransform.forward);
		var toScreenSpace = Manager<CameraController>.Instance.UICamera.WorldToScreenPoint(toTransform.position);
		var force = orbParticleConfig.force;
		var duration = orbParticleConfig.duration;

		// Started before the orb spawns, so the end effect appears exactly when the orb's travel
		// time runs out.
		StartCoroutine(SpawnEndOrb(duration, toTransform, orbParticleConfig));

		var go = PoolManager.Instance.ReuseObject(orbParticleConfig.prefab);
		Singleton<ScreenSpaceManager>.Instance.MoveTowards(go.transform, fromScreenSpace, toScreenSpace, force, duration);
		CombatParticleSpawnManager.PlayParticles(go);

		yield return new WaitForSeconds(duration);

		PoolManager.Instance.ReturnObject(go);
	}

	IEnumerator SpawnEndOrb(float delay, Transform toTransform, OrbParticleConfig orbParticleConfig)
	{
		yield return new WaitForSeconds(delay);
		var toScreenSpace = Manager<CameraController>.Instance.UICamera.WorldToScreenPoint(toTransform.position);
		var go = PoolManager.Instance.ReuseObject(orbParticleConfig.endPrefab);
		Singleton<ScreenSpaceManager>.Instance.MoveTo(go.transform, toScreenSpace);

		var duration = CombatParticleSpawnManager.PlayParticles(go);
		// Only the health regen config, matched by reference, replays the in animation on hearts 0
		// up to the player's current health, so that health must not exceed the heart count.
		if (orbParticleConfig == healthRegenOrbParticleConfig)
		{
			for(int i = 0; i < playerBehaviour.PlayerHealth; i++)
			{
				hearts[i].animator.SetTrigger("TransitionIn");
			}
		}
		yield return new WaitForSeconds(duration);

		PoolManager.Instance.ReturnObject(go);
	}

	public void UpdateCoin(int amount)
	{
		// amount is the run's coin total; the coin sound plays on every call.
		coinAnimator.SetTrigger("EarnCoin");
		GameResult.coin.amount = amount;
		coinText.text = amount.ToString();
		MasterAudio.PlaySoundAndForget("collect_coin");
	}

	public void UpdateCombo(int amount)
	{
		// A drop is noted only when the previous combo was above 1. From combo 5, UpdateCombo(0)
		// plays ComboOut; from combo 1, UpdateCombo(0) changes nothing visible.
		bool isComboDropping = GameResult.combo > amount && GameResult.combo > 1;
		GameResult.combo = amount;
		if (GameResult.combo > GameResult.maxCombo)
		{
			GameResult.maxCombo = GameResult.combo;
		}

        // The badge appears from combo 2 upward and replays ComboIn on each update; a combo of 1
        // leaves the badge as it is.
        if (GameResult.combo > 1)
        {
			if (!comboContainer.gameObject.activeSelf)
            {
				comboContainer.gameObject.SetActive(true);
            }

			comboAnimator.SetTrigger("ComboIn");
			comboText.text = amount.ToString();
        }
        else if (GameResult.combo == 0 && isComboDropping)
        {
            comboAnimator.SetTrigger("ComboOut");
            // A combo break also ends the multiplier badge and turns the score white again, but
            // only if the badge is currently shown.
            if (isScoreMultiplierUpdated)
            {
                scoreMultiplierAnimator.SetTrigger("ComboOut");
                isScoreMultiplierUpdated = false;
                scoreText.color = new Color32(255, 255, 255, 255);
            }
        }
	}

	public void UpdateScoreMultiplier(int amount)
    {
        // A multiplier of 1 or less only turns the score white and leaves the badge and flag
        // alone. Above 1, the score turns yellow, the badge is shown and plays ComboIn once until
        // a combo break clears the flag.
        if (amount <= 1)
        {
            scoreText.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            scoreText.color = new Color32(255, 255, 0, 255);

            if (!scoreMultiplierContainer.gameObject.activeSelf)
            {
                scoreMultiplierContainer.gameObject.SetActive(true);
            }

            if (!isScoreMultiplierUpdated)
            {
                scoreMultiplierAnimator.SetTrigger("ComboIn");
                isScoreMultiplierUpdated = true;
            }

            // The text child is looked up by the name ScoreMultiplierText on every call.
            DarkTonic.MasterAudio.DTMonoHelper.GetChildTransform(scoreMultiplierContainer.transform, "ScoreMultiplierText").GetComponent<Text>().text = amount.ToString();
        }
    }

	private void Exit()
	{
		GetComponent<Animator>().SetTrigger("TransitionOut");
	}
}
